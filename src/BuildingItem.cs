/*
 * One shop row for a dungeon building. Start fills the localized title, description and costs with
 * thousand separators, shows the prerequisite's name or hides its row, then sets the button.
 * IsPurchasable gates both the button and OnPurchaseClick: the prerequisite must be owned or be
 * None, all monster pets must be owned when required, the building must not be owned yet, and both
 * currencies must cover their costs. A purchase takes the costs, records the building, then
 * refreshes this row and the lobby's coin and diamond display.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuildingItem : MonoBehaviour
{
    public Buildings id;

    public string title_id;

    public int goldCost = 0;
    public int diamondCost = 0;

    public string explain_id;

    public Button PurchaseButton;

    public Text TitleText;
    public Text ExplainText;

    public Text GoldCostText;
    public Text DiamondCostText;

    public Text RequireBuildingTitleText;

    public Image BuildingImage;
    public Text PurchaseButtonText;

    public Buildings RequireBuilding;
    public bool NeedAllMonsterPet = false;

    public void Start()
    {
        TitleText.text = TextDataManager.Instance.GetText(title_id);
        ExplainText.text = TextDataManager.Instance.GetText(explain_id);

        GoldCostText.text = goldCost.ToString("N0");
        DiamondCostText.text = diamondCost.ToString("N0");

        if (RequireBuilding != Buildings.None)
        {
            // The prerequisite's title key comes from that building's own item in
            // DungeonDataManager.
            RequireBuildingTitleText.text = TextDataManager.Instance.GetText("UI_TEXT_REQUIRE_BUILDING") + " : " + TextDataManager.Instance.GetText(DungeonDataManager.Instance.GetBuildingItem(RequireBuilding).title_id);
        }
        else
        {
            RequireBuildingTitleText.transform.parent.gameObject.SetActive(false);
        }

        UpdateItemState();
    }

    public void OnPurchaseClick()
    {
        if (IsPurchasable())
        {
            // The check above keeps both balances from going below zero here.
            GameParameter.Instance.playerData.Coin -= goldCost;
            GameParameter.Instance.playerData.Diamond -= diamondCost;
            DungeonDataManager.Instance.PurchaseBuilding((int)id);
            UpdateItemState();
            LobbyUI.Instance.UpdateAsset(AssetType.Coin);
            LobbyUI.Instance.UpdateAsset(AssetType.Diamond);
        }
    }

    public void UpdateItemState()
    {
        bool isActive = IsPurchasable();

        PurchaseButton.interactable = isActive;

        // A disabled button reads complete only when the building is owned; if a prerequisite or
        // funds are lacking, it still reads build.
        if (isActive == false)
        {
            if (DungeonDataManager.Instance.IsPurchased((int)id) == true)
            {
                PurchaseButtonText.text = TextDataManager.Instance.GetText("UI_BUILD_COMPLETE");
            }
            else
            {
                PurchaseButtonText.text = TextDataManager.Instance.GetText("UI_BUILD");
            }
        }
        else
        {
            PurchaseButtonText.text = TextDataManager.Instance.GetText("UI_BUILD");
        }
    }

    private bool IsPurchasable()
    {
        // Queried even for None, whose result the next step overrides.
        bool isRequireBuildingPurchased = DungeonDataManager.Instance.IsPurchased((int)RequireBuilding);

        if (RequireBuilding == Buildings.None)
        {
            isRequireBuildingPurchased = true;
        }

        // The pet condition is tested only after the prerequisite passes, and it can only turn the
        // result false.
        if (NeedAllMonsterPet && isRequireBuildingPurchased)
        {
            if (PetDataManager.Instance.IsGetAllMonsterPets())
            {
                isRequireBuildingPurchased = true;
            }
            else
            {
                isRequireBuildingPurchased = false;
            }
        }

        // With 100 coins, a gold cost of 100 leaves 0 and passes, while a cost of 101 fails.
        return isRequireBuildingPurchased && DungeonDataManager.Instance.IsPurchased((int)id) == false && (GameParameter.Instance.playerData.Coin - goldCost >= 0 && GameParameter.Instance.playerData.Diamond - diamondCost >= 0);
    }
}
