/*
 * Drives one cell of the pet grid for a PetData that its owner sets. DataSetting fills the texts
 * and images and picks the price currency. UpdateState colors the button by ownership, selection
 * and affordability. OnPurchasePet either selects an owned pet or buys an unowned one: a purchase
 * unlocks and saves the pet, deducts the price, opens the acquisition panel, reports achievements
 * and analytics, then calls OnPurchased.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;
using UnityEngine.SocialPlatforms;

public class PetItem : MonoBehaviour {

	public PetData data;

	public Text NameText;
	public Text CostText;
	public Text RequireText;
	public Text APText;
	public Image GoldImage;
	public Image DiamondImage;
	public Image PetImage;
	public Image IntruderSideImage;
	public Image MonsterSideImage;

	public Button PurchaseButton;

	public Animator PetAni;
	public Text SelectText;
	public Text GradeText;
	public string SelectedText;
	public string NotSelectedText;

	public System.Action OnPurchased;
	public System.Action<PetData> OnSelected;

	AssetType costType;
	int cost;
	Color CostColor, DefaultTextColor, PurchaseButtonColor;


	// Use this for initialization
	void Start () {
		CostColor = CostText.color;
		DefaultTextColor = SelectText.color;
		PurchaseButtonColor = PurchaseButton.image.color;

	}

	public void DataSetting(){

		// Clears any animator controller, which leaves PetImage's sprite as the only pet visual
		// this method sets.
		PetAni.runtimeAnimatorController = null;

		if (data != null) {
			PetImage.sprite = Singleton<SpriteData>.Instance.GetPetSprite (data.imagePath);
			NameText.text = data.petName;
			RequireText.text = data.requireScore.ToString ("N0");
			APText.text = data.AttackPoint.ToString ();
			GradeText.text = data.grade.ToString ();
			IntruderSideImage.gameObject.SetActive (data.IsIntruder);
			MonsterSideImage.gameObject.SetActive (!data.IsIntruder);

		}

		// Owned pets show the select label instead of a price. The pet matching SelectedPetID gets
		// the button's pressed color and the localized SelectedText string.
		if (GameParameter.Instance.playerData.IsOwnPet (data.petID - 1)) {
			SelectText.gameObject.SetActive (true);
			GoldImage.gameObject.SetActive (false);
			DiamondImage.gameObject.SetActive (false);
			CostText.gameObject.SetActive (false);

			if (GameParameter.Instance.playerData.SelectedPetID == data.petID) {
				PurchaseButton.image.color = PurchaseButton.colors.pressedColor;
				SelectText.text = TextDataManager.Instance.GetText (SelectedText);
			} else {
				PurchaseButton.image.color = PurchaseButton.colors.normalColor;
				SelectText.text = TextDataManager.Instance.GetText (NotSelectedText);
			}
		} else {
			SelectText.gameObject.SetActive (false);
			CostText.gameObject.SetActive (true);

			if (data != null) {
				// A non-zero gold cost wins; otherwise the diamond price is shown, even when it is
				// 0. For example, gold 500 with diamond 10 shows 500 with the coin icon.
				if (data.goldCost != 0) {
					GoldImage.gameObject.SetActive (true);
					DiamondImage.gameObject.SetActive (false);
					CostText.text = data.goldCost.ToString ("N0");

					costType = AssetType.Coin;
					cost = data.goldCost;
				} else {
					GoldImage.gameObject.SetActive (false);
					DiamondImage.gameObject.SetActive (true);
					CostText.text = data.diamondCost.ToString ("N0");

					costType = AssetType.Diamond;
					cost = data.diamondCost;
				}
			}
		}

		UpdateState ();
	}

	public void OnItemImageClick()
	{
		// The explanation is followed by the ability text, shown in red through Unity rich-text
		// tags.
		ExplainPanel.Instance.ShowTextWithImage (PetImage.sprite, data.explainText+"\n\n<color=red>"+data.abilityText+"</color>", false, "");
	}

	public void UpdateState(){

		if (GameParameter.Instance.playerData.IsOwnPet (data.petID - 1)) {
			SelectText.gameObject.SetActive (true);
			GoldImage.gameObject.SetActive (false);
			DiamondImage.gameObject.SetActive (false);
			CostText.gameObject.SetActive (false);

			if (GameParameter.Instance.playerData.SelectedPetID == data.petID) {
				PurchaseButton.image.color = PurchaseButton.colors.pressedColor;
				SelectText.text = TextDataManager.Instance.GetText (SelectedText);
			} else {
				PurchaseButton.image.color = PurchaseButton.colors.normalColor;
				SelectText.text = TextDataManager.Instance.GetText (NotSelectedText);
			}
		} else {
			// A pet is buyable when the high score reaches requireScore and both balances cover
			// their costs. For example, 300 coins against a 500 gold cost leaves -200, so the
			// button and price turn gray.
			if (GameParameter.Instance.playerData.HighScore >= data.requireScore && GameParameter.Instance.playerData.Coin - data.goldCost >= 0 && GameParameter.Instance.playerData.Diamond - data.diamondCost >= 0) {
				PurchaseButton.image.color = Color.white;
				CostText.color = Color.yellow;
			} else {
				PurchaseButton.image.color = Color.gray;
				CostText.color = Color.gray;
			}
		}
	}

	public void OnPurchasePet(){

		if (GameParameter.Instance.playerData.IsOwnPet (data.petID - 1)) {
			// OnSelected must be assigned before any click, since it is invoked without a null
			// check. Clicking an owned pet selects it rather than buying it.
			OnSelected.Invoke (data);
		} else {
			if (GameParameter.Instance.playerData.HighScore >= data.requireScore && GameParameter.Instance.playerData.Coin - data.goldCost >= 0 && GameParameter.Instance.playerData.Diamond - data.diamondCost >= 0) {
				GameParameter.Instance.playerData.SetPetUsable (data.petID - 1);
				GameParameter.Instance.SaveValues ();

				// The balances are captured before the deduction so that LobbyUI.UpdateAsset
				// receives both the old and the new value.
				int prevDia = GameParameter.Instance.playerData.Diamond;
				int prevCoin = GameParameter.Instance.playerData.Coin;

				if (data.diamondCost > 0)
					GameParameter.Instance.playerData.Diamond -= data.diamondCost;
				if (data.goldCost > 0)
					GameParameter.Instance.playerData.Coin -= data.goldCost;

				AudioManager.Instance.PlaySFX (SFXType.UI_ON_PURCHASE, 1);

				if (data.diamondCost > 0)
					LobbyUI.Instance.UpdateAsset (AssetType.Diamond, prevDia, GameParameter.Instance.playerData.Diamond);
				if (data.goldCost > 0)
					LobbyUI.Instance.UpdateAsset (AssetType.Coin, prevCoin, GameParameter.Instance.playerData.Coin);

				PetAcquisitionPanel.Instance.SetPetData (data);
				PetAcquisitionPanel.Instance.Show ();
				SocialServiceManager.ReportAchievement (Achievements.GOTCHA);	
				// The count already includes the pet just unlocked, because SetPetUsable ran
				// above. Reaching 10 and 20 reports the two collection achievements, and later
				// purchases report them again.
				if (PetDataManager.Instance.GetPurchasedPetCount () >= 10) {
					SocialServiceManager.ReportAchievement (Achievements.PET_COLLECTOR);
				}
				if (PetDataManager.Instance.GetPurchasedPetCount () >= 20) {
					SocialServiceManager.ReportAchievement (Achievements.PET_MANIA);
				}

				Dictionary<string, object> eventData = new Dictionary<string, object> ();
				eventData.Add ("purchased_pet", data.petID);
				Analytics.CustomEvent ("purchasePet", eventData);
				OnPurchased.Invoke ();

			} else {
			}
		}

	}
}
