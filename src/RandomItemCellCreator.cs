/*
 * Pools diamond pickups and places one in a random board cell on request. Start fills
 * createdItemList with poolLength blue copies, then poolLength red ones, all inactive. ItemCreate
 * rolls against createChance and caps how many are active. It then takes a free copy from GetItem,
 * parents it to a cell and plays the matching particle effect.
 */
using System.Collections.Generic;
using UnityEngine;

public class RandomItemCellCreator : Singleton<RandomItemCellCreator>
{
    public GameObject BlueDiamondItemPrefab;
    public GameObject RedDiamondItemPrefab;

    public ParticleSystem BlueEffect;
    public ParticleSystem RedEffect;

    public float[] ItemChance;
    [Range(0f,1f)]
    public float createChance = 1f;

    public int maxItemCellInGame = 1;


    private List<GameObject> createdItemList = new List<GameObject>();

    int poolLength = 5;




    protected override void Start()
    {
        base.Start();

        // Blue copies take indices 0–4 and red copies 5–9; GetItem relies on this block order.
        for (int i = 0; i < poolLength; i++)
        {
            var obj = Instantiate(BlueDiamondItemPrefab);
            obj.transform.SetParent(this.transform);

            obj.gameObject.SetActive(false);
            createdItemList.Add(obj);
        }
        for (int i = 0; i < poolLength; i++)
        {
            var obj = Instantiate(RedDiamondItemPrefab);
            obj.transform.SetParent(this.transform);

            obj.gameObject.SetActive(false);
            createdItemList.Add(obj);
        }

        // The bonus is added once per Start; a total above 1 makes every roll pass.
        createChance += Singleton<UpgradeDataManager>.Instance.MineBonus;
    }

    public RandomItemCell GetItem()
    {
        // The returned number picks a block, so 1 scans indices 5–9. If every copy in that block
        // is active, null is returned even when the other block has free copies.
        int number = RandomChance.Choose(ItemChance, 2);

        for (int i = number * poolLength; i < number * poolLength + poolLength; i++)
        {
            if (createdItemList[i].gameObject.activeSelf == false)
            {
                return createdItemList[i].GetComponent<RandomItemCell>();
            }
        }

        return null;
    }

    public bool ItemCreate(bool isRandom = true)
    {
        // Without a roll the chance is 0, which passes any createChance.
        var chance = 0f;
        if (isRandom)
        {
            chance = Random.Range(0f, 1f);
        }
        if (chance <= createChance)
        {
            List<GameObject> ActivatedList = new List<GameObject>();

            for (int i = 0; i < createdItemList.Count; i++)
            {
                if (createdItemList[i].activeSelf)
                    ActivatedList.Add(createdItemList[i]);
            }
            
            // Active copies from both blocks count toward maxItemCellInGame.
            if (ActivatedList.Count >= maxItemCellInGame)
                return false;

            RandomItemCell itemCell = GetItem();
            if (itemCell == null)
                return false;

            // Integer Range excludes its upper bound, so the cell index is 0 to 18.
            var randCell = Random.Range(0, 19);
            itemCell.transform.SetParent(Singleton<PlayManager>.Instance.Cells.transform.GetChild(randCell).transform);
            itemCell.transform.position = Singleton<PlayManager>.Instance.Cells.transform.GetChild(randCell).transform.position;

            itemCell.ShowItem();
            // An amount of 1 uses the blue effect; any other amount uses red.
            if (itemCell.amount == 1)
            {
                BlueEffect.transform.position = itemCell.transform.position;
                BlueEffect.Play();
            }
            else
            {
                RedEffect.transform.position = itemCell.transform.position;
                RedEffect.Play();
            }

            return true;
        }
        return false;
    }

}
