/*
 * Runs the shop screen as a singleton. Its UI_CanvasCameraPair is shown through UIController, and
 * the asset page or the pet page is brought to the front by sibling order. The pet page is built
 * once from PetDataManager into PetItem instances kept in shopPetList, and is only refreshed
 * afterwards. A refresh hides pets the player owns, filters the rest by the monster and intruder
 * toggles, and resizes the grid to the visible count. Each PetItem calls back OnPurchased, which
 * refreshes the list so a pet that has just been bought drops out.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(UI_CanvasCameraPair))]
public class ShopPanel : Singleton<ShopPanel>
{
    public UI_CanvasCameraPair pair;
    public RectTransform AssetPanel;
    public RectTransform PetPanel;

    public PetItem petItemPrefab;
    public GameObject PetGridList;
    public Text NoPetText;

    public Toggle MonsterSideFilter;
    public Toggle IntruderSideFilter;

    /// <summary>
    /// Set at the end of ConstructPetList. It stops both show paths from instantiating a second set
    /// of PetItems.
    /// </summary>
    private bool isConstructed;

    /// <summary>
    /// Holds every usable pet, visible or not. RefreshList only toggles these items and never adds
    /// or removes any.
    /// </summary>
    private List<PetItem> shopPetList = new List<PetItem>();

    private void Awake()
    {
        pair = GetComponent<UI_CanvasCameraPair>();
        pair.OnAdded += OnShowPanel;
    }
    
    private void OnShowPanel()
    {
        if (isConstructed)
        {
            RefreshList();
        }
        else
        {
            ConstructPetList();
            RefreshList();
        }
    }

    public void ShowAssetPanel()
    {
        Show();
        AssetPanel.SetAsLastSibling();
    }

    public void ShowPetPanel()
    {
        // Show is called only while the panel is inactive. Opening the pet page while the panel is
        // already up therefore doesn't add the pair to UIController again.
        if (!gameObject.activeSelf)
        {
            Show();
        }
        PetPanel.SetAsLastSibling();

        if (isConstructed)
        {
            RefreshList();
        }
        else
        {
            ConstructPetList();
            RefreshList();
        }
    }

    public void Show()
    {
        Singleton<UIController>.Instance.AddUI(pair);
    }

    public void ConstructPetList()
    {
        var psize = 0;
        // Indexing here is 0-based, while ownership is checked with petID - 1, so petID is treated
        // as 1-based.
        for (var i = 0; i < Singleton<PetDataManager>.Instance.Count; i++)
        {
            var petData = Singleton<PetDataManager>.Instance.GetPetDataIndex(i);
            if (petData.IsUsable)
            {
                // Only pets whose IsUsable is set get an item, so the others never appear, even
                // after a refresh.
                PetItem pet = Instantiate(petItemPrefab);
                pet.data = petData;
                pet.DataSetting();
                // Parenting with worldPositionStays false, then resetting scale and position,
                // keeps the instance from carrying over world transforms before the
                // GridLayoutGroup places it.
                pet.gameObject.transform.SetParent(PetGridList.transform, false);
                pet.transform.localScale = Vector3.one;
                pet.transform.localPosition = Vector3.zero;
                pet.OnPurchased = OnPurchased;
                // The visibility and count set here are overwritten by the RefreshList call that
                // follows construction in both OnShowPanel and ShowPetPanel. The count still sizes
                // the grid until then.
                if (!Singleton<GameParameter>.Instance.playerData.IsOwnPet(petData.petID - 1) && Singleton<GameParameter>.Instance.playerData.IsBuilt(6))
                {
                    if (!pet.data.IsIntruder && MonsterSideFilter.isOn)
                    {
                        pet.gameObject.SetActive(true);
                        psize++;
                    }
                    else if (pet.data.IsIntruder && Singleton<GameParameter>.Instance.playerData.IsBuilt(6) && IntruderSideFilter.isOn)
                    {
                        pet.gameObject.SetActive(true);
                        psize++;
                    }
                    else
                    {
                        pet.gameObject.SetActive(false);
                    }
                }
                else
                {
                    pet.gameObject.SetActive(false);
                }
                

                shopPetList.Add(pet);
                
            }
        }

        // NoPetText appears only when the filters leave nothing visible.
        if(psize == 0)
        {
            //NoPetLeft
            NoPetText.gameObject.SetActive(true);
        }
        else
        {
            NoPetText.gameObject.SetActive(false);
        }
        ///Rect Adjustment
        var gridLayout = PetGridList.GetComponent<GridLayoutGroup>();
        var refHeight = gridLayout.transform.parent.GetComponent<RectTransform>().rect.height;
        // The height is row height plus spacing, times the row count for two items per row, and
        // never less than the parent's height. For example, a cell of 200 with spacing 20 and 5
        // visible pets gives 220 × ceil(2.5) = 660.
        float height = (gridLayout.cellSize.y + gridLayout.spacing.y) * Mathf.Ceil(psize / 2.0f);
        if(height < refHeight)
        {
            height = refHeight;
        }
        gridLayout.GetComponent<RectTransform>().sizeDelta = new Vector2(gridLayout.GetComponent<RectTransform>().sizeDelta.x, height);
        // With a centred pivot, y = -height/2 puts the content's top edge at the parent's origin,
        // so the list starts at its first row.
        gridLayout.GetComponent<RectTransform>().localPosition = new Vector3(gridLayout.GetComponent<RectTransform>().localPosition.x, -height / 2, gridLayout.GetComponent<RectTransform>().localPosition.z);

        isConstructed = true;
    }


    /// <summary>
    /// Also calls UpdateState on each pet it shows, so visible items match current player data.
    /// Hidden ones are updated only when they are shown again.
    /// </summary>
    public void RefreshList()
    {
        var psize = 0;
        foreach (var pet in shopPetList)
        {
            if (!Singleton<GameParameter>.Instance.playerData.IsOwnPet(pet.data.petID - 1))
            {
                if (!pet.data.IsIntruder && MonsterSideFilter.isOn)
                {
                    pet.gameObject.SetActive(true);
                    pet.UpdateState();
                    psize++;
                }
                else if (pet.data.IsIntruder && Singleton<GameParameter>.Instance.playerData.IsBuilt(6) && IntruderSideFilter.isOn)
                {
                    pet.gameObject.SetActive(true);
                    pet.UpdateState();
                    psize++;
                }
                else
                {
                    pet.gameObject.SetActive(false);
                }
            }
            else
            {
                pet.gameObject.SetActive(false);
            }
        }

        if(psize == 0)
        {
            //NoPetLeft
            NoPetText.gameObject.SetActive(true);
        }
        else
        {
            NoPetText.gameObject.SetActive(false);
        }

        ///Rect Adjustment
        var gridLayout = PetGridList.GetComponent<GridLayoutGroup>();
        var refHeight = gridLayout.transform.parent.GetComponent<RectTransform>().rect.height;
        float height = (gridLayout.cellSize.y + gridLayout.spacing.y) * Mathf.Ceil(psize / 2.0f);
        if(height < refHeight)
        {
            height = refHeight;
        }
        gridLayout.GetComponent<RectTransform>().sizeDelta = new Vector2(gridLayout.GetComponent<RectTransform>().sizeDelta.x, height);
        gridLayout.GetComponent<RectTransform>().localPosition = new Vector3(gridLayout.GetComponent<RectTransform>().localPosition.x, -height / 2, gridLayout.GetComponent<RectTransform>().localPosition.z);
    }

    /// <summary>
    /// Assigned to every PetItem's OnPurchased in ConstructPetList.
    /// </summary>
    public void OnPurchased()
    {
        RefreshList();
    }
}
