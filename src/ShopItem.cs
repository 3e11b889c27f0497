/*
 * Backs one shop entry whose behaviour is chosen by itemType: an ad reward, a diamond-to-gold
 * exchange or an in-app purchase. Title and description are looked up from TextDataManager keys on
 * Start. The price label and availability state are refreshed on enable, on Start and whenever the
 * app regains focus, because the IAP price is only available once InAppPurchaser has initialized.
 * A click dispatches by type, and ad and purchase results arrive later through OnADResult and
 * OnPurchaseResult. Those handlers credit playerData, animate LobbyUI's counters from the old to
 * the new value and show a result popup, and SetPurchased locks non-consumables after a purchase.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;

public class ShopItem : MonoBehaviour
{
    /// <summary>
    /// Selects both the price text in CheckPrice and the branch in OnPurchaseButtonClick. Any other
    /// value leaves the price text untouched and makes a click do nothing.
    /// </summary>
    public ShopItemType itemType;

    public int GoldCost;
    /// <summary>
    /// DiamondCost prices the DiamondToGold exchange. rewardGold and rewardDiamond are credited by
    /// each successful ad or purchase; the exchange credits only rewardGold.
    /// </summary>
    public int DiamondCost;
    public int rewardGold;
    public int rewardDiamond;
    public string itemTitleTextString;
    public string itemExplainTextString;
    public string ItemSpriteName;
    public Text itemTitleText;
    public Text itemExplainText;
    public Image itemImage;
    public Button itemUseButton;

    /// <summary>
    /// Overlay shown after a skipped or failed ad, with AdErrorText holding the reason.
    /// PurchasedItemPanel marks a non-consumable that has already been bought.
    /// </summary>
    public GameObject NomoreAd;
    public GameObject PurchasedItemPanel;

    public Text AdErrorText;
    public Text PriceText;

    [Header("Product Info (for Analytics")]
    public string ProductName;

    [Header("In App Puchasing Informations")]
    public string ProductId;
    /// <summary>
    /// When false, SetPurchased clears Usable, so UpdateUI disables the button and shows
    /// PurchasedItemPanel.
    /// </summary>
    public bool IsComsumableItem = true;

    /// <summary>
    /// Starts from the serialized value and is cleared only by SetPurchased. Nothing here sets it
    /// back to true.
    /// </summary>
    [SerializeField]
    private bool Usable = true;

    private void Awake()
    {
        // Hidden at Awake; UpdateUI shows it again only for a non-consumable that is no longer
        // usable.
        if(PurchasedItemPanel != null)
        {
            PurchasedItemPanel.SetActive(false);
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        itemTitleText.text = Singleton<TextDataManager>.Instance.GetText(itemTitleTextString);
        itemExplainText.text = Singleton<TextDataManager>.Instance.GetText(itemExplainTextString);
        // OnEnable fires before Start on first activation, so this repeats the price check after
        // the text keys have been resolved.
        CheckPrice();
    }

    /// <summary>
    /// Does nothing without a PriceText. For IAP, the store's price string is used only once
    /// InAppPurchaser reports it is initialized; until then a network-required message stays until
    /// a later enable or focus regain runs this again.
    /// </summary>
    public void CheckPrice()
    {
        if(PriceText != null)
        {
            switch (itemType)
            {
                case ShopItemType.ADReward:
                    PriceText.text = Singleton<TextDataManager>.Instance.GetText("UI_TEXT_WATCHING_AN_AD");
                    break;
                case ShopItemType.DiamondToGold:
                    PriceText.text = DiamondCost.ToString();
                    break;
                case ShopItemType.IAP:
                    if (Singleton<InAppPurchaser>.Instance.IsInitialized())
                    {
                        PriceText.text = Singleton<InAppPurchaser>.Instance.GetPriceString(ProductId);
                    }
                    else
                    {
                        PriceText.text = Singleton<TextDataManager>.Instance.GetText("UI_TEXT_NETWORK_REQ");
                    }
                    break;
            }
        }
    }

    private void OnEnable()
    {
        CheckPrice();
        UpdateUI();
    }

    private void OnApplicationFocus(bool focus)
    {
        if (focus == true)
        {
            Debug.Log("앱 포커스!");
            //현재가격 재확인 + UI 업데이트
            CheckPrice();
            UpdateUI();
        }
    }

    /// <summary>
    /// For a usable item, the ad overlay is cleared and the button enabled only once ADManager is
    /// initialized; otherwise the button's state is left as it was. An unusable item gets a
    /// disabled button and a hidden overlay, plus the purchased panel if it is non-consumable.
    /// </summary>
    void UpdateUI()
    {
        if (Usable)
        {
            if (NomoreAd != null && Singleton<ADManager>.Instance.Initialized)
            {
                itemUseButton.interactable = true;
                NomoreAd.SetActive(false);
            }
            if (PurchasedItemPanel != null && !IsComsumableItem)
            {
                PurchasedItemPanel.SetActive(false);
            }
        }
        else
        {
            itemUseButton.interactable = false;
            if (NomoreAd != null)
            {
                NomoreAd.SetActive(false);
            }
            if (PurchasedItemPanel != null && !IsComsumableItem)
            {
                PurchasedItemPanel.SetActive(true);
            }
        }
    }

    public void OnPurchaseButtonClick()
    {
        switch(itemType)
        {
            case ShopItemType.ADReward:
                //광고 관련 SDK 호출
                //Result : onFinish? onSkip : onError
                Singleton<AnalyticsManager>.Instance.ReportAppEvent("Product_" + ProductName + "_Click");
                // Disabled while the ad runs so a second tap can't request another one. OnADResult
                // re-enables it first, then disables it again on skip or error.
                itemUseButton.interactable = false;
                Singleton<ADManager>.Instance.ShowRewardedAds(OnADResult);
                break;
            case ShopItemType.DiamondToGold:
                Singleton<AnalyticsManager>.Instance.ReportAppEvent("Product_" + ProductName + "_Click");
                // The exchange runs only if the balance covers DiamondCost. For example, Diamond
                // 50 with DiamondCost 30 leaves 20 and adds rewardGold, while Diamond 20 changes
                // nothing and shows nothing.
                if (Singleton<GameParameter>.Instance.playerData.Diamond - DiamondCost >= 0)
                {
                    // Old values are captured before the change so UpdateAsset can animate each
                    // counter from old to new.
                    int prevDiamond = Singleton<GameParameter>.Instance.playerData.Diamond;
                    int prevCoin = Singleton<GameParameter>.Instance.playerData.Coin;
                    Singleton<GameParameter>.Instance.playerData.Diamond -= DiamondCost;
                    Singleton<GameParameter>.Instance.playerData.Coin += rewardGold;
                    Singleton<AudioManager>.Instance.PlaySFX(SFXType.GET_COIN, 1.0f);
                    Singleton<LobbyUI>.Instance.UpdateAsset(AssetType.Diamond, prevDiamond, Singleton<GameParameter>.Instance.playerData.Diamond);
                    Singleton<LobbyUI>.Instance.UpdateAsset(AssetType.Coin, prevCoin, Singleton<GameParameter>.Instance.playerData.Coin);
                }
                break;
            case ShopItemType.IAP:
                // Analytics for IAP are reported only on success, in OnPurchaseResult, not on
                // click as for the other two types.
                Singleton<InAppPurchaser>.Instance.BuyProductID(ProductId, OnPurchaseResult);
                break;
            default:
                break;
        }
    }

    void OnPurchaseResult(bool result)
    {
        if(result)
        {
            // The price is read back from InAppPurchaser and cast to float for the analytics
            // report.
            Singleton<AnalyticsManager>.Instance.ReportPurchase(ProductName, ProductId, (float)Singleton<InAppPurchaser>.Instance.GetProductPrice(ProductId));
            SetPurchased();
            string message = Singleton<TextDataManager>.Instance.GetText("UI_TEXT_PURCHASE_REQUEST_SUCCESS");

            // The popup text is the success message, a blank line, the item title in brackets,
            // then one line per nonzero reward. For example, rewardGold 500 and rewardDiamond 0
            // append only "500 GOLDS".
            message = message + "\n\n[" + Singleton<TextDataManager>.Instance.GetText(itemTitleTextString) + "]\n";

            var prevGold = (int)Singleton<GameParameter>.Instance.playerData.Coin;
            var prevDiamond = (int)Singleton<GameParameter>.Instance.playerData.Diamond;

            Singleton<GameParameter>.Instance.playerData.Coin += rewardGold;
            Singleton<GameParameter>.Instance.playerData.Diamond += rewardDiamond;

            // Both currencies were already added to playerData; only the ones actually granted
            // animate their counter and get a message line.
            if (rewardGold > 0)
            {
                Singleton<LobbyUI>.Instance.UpdateAsset(AssetType.Coin, prevGold, Singleton<GameParameter>.Instance.playerData.Coin);

                message += "\n" + rewardGold + " GOLDS";
            }
            if (rewardDiamond > 0)
            {
                Singleton<LobbyUI>.Instance.UpdateAsset(AssetType.Diamond, prevDiamond, Singleton<GameParameter>.Instance.playerData.Diamond);

                message += "\n" + rewardDiamond + " GEMS";
            }

            Singleton<ExplainPanel>.Instance.ShowTextWithImage(itemImage.sprite, message, false, string.Empty);
        }
        else
        {
            Singleton<LobbyUI>.Instance.ShowPopup(Singleton<TextDataManager>.Instance.GetText("UI_TEXT_PURCHASE_REQUEST_FAILED"), 3);
        }
    }

    /// <summary>
    /// Finished credits both rewards and shows the gem-by-ad popup. Skipped and any other result
    /// show NomoreAd with a matching message, disable the button and schedule AdErrorHide after 3
    /// seconds, which re-enables it.
    /// </summary>
    public void OnADResult(ShowResult result)
    {
        itemUseButton.interactable = true;
        if(result == ShowResult.Finished)
        {
            //보상 지급
            int prevDiamond = Singleton<GameParameter>.Instance.playerData.Diamond;
            int prevCoin = Singleton<GameParameter>.Instance.playerData.Coin;

            Singleton<GameParameter>.Instance.playerData.Coin += rewardGold;
            Singleton<GameParameter>.Instance.playerData.Diamond += rewardDiamond;

            if (rewardGold > 0)
            {
                Singleton<LobbyUI>.Instance.UpdateAsset(AssetType.Coin, prevCoin, Singleton<GameParameter>.Instance.playerData.Coin);
            }
            if (rewardDiamond > 0)
            {
                Singleton<LobbyUI>.Instance.UpdateAsset(AssetType.Diamond, prevDiamond, Singleton<GameParameter>.Instance.playerData.Diamond);
            }
            //보상 팝업 출력
            Singleton<ExplainPanel>.Instance.ShowTextWithImage(itemImage.sprite, Singleton<TextDataManager>.Instance.GetText("UI_TEXT_GEM_BY_AD"), false, string.Empty);
        }
        else if (result == ShowResult.Skipped)
        {
            if (NomoreAd != null)
            {
                NomoreAd.SetActive(true);
                AdErrorText.text = Singleton<TextDataManager>.Instance.GetText("UI_NO_MORE_AD");
            }
            // Invoke looks the method up by this string, so renaming AdErrorHide needs this name
            // changed too.
            Invoke("AdErrorHide", 3.0f);
            itemUseButton.interactable = false;
        }
        else
        {
            if (NomoreAd != null)
            {
                NomoreAd.SetActive(true);
                AdErrorText.text = Singleton<TextDataManager>.Instance.GetText("UI_AD_ERROR");
            }
            Invoke("AdErrorHide", 3.0f);
            itemUseButton.interactable = false;
        }
    }

    /// <summary>
    /// Cancels a pending AdErrorHide and runs it immediately, so a panel closed during the 3-second
    /// wait comes back with the overlay hidden. OnEnable's UpdateUI then reapplies Usable over the
    /// button state this leaves.
    /// </summary>
    private void OnDisable()
    {
        CancelInvoke();
        AdErrorHide();
    }

    private void AdErrorHide()
    {
        if (NomoreAd != null)
        {
            NomoreAd.SetActive(false);
        }
        itemUseButton.interactable = true;
    }

    /// <summary>
    /// Consumables stay buyable indefinitely; only a non-consumable is locked and redrawn.
    /// </summary>
    public void SetPurchased()
    {
        if (!IsComsumableItem)
        {
            Usable = false;
            UpdateUI();
        }
    }
}
