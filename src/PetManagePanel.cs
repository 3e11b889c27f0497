/*
 * Manages the grid of owned pets. The first time the canvas pair is added, it instantiates one
 * PetItem per pet in PetDataManager's sorted order; later additions and calls only re-filter those
 * items. An item is shown when the player owns the pet and that pet's side toggle is on, and
 * intruder pets also need IsBuilt(6). The grid's height is then sized to the visible rows.
 * Selecting a pet stores its ID, updates the current-pet display, saves and refreshes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(UI_CanvasCameraPair))]
public class PetManagePanel : Singleton<PetManagePanel> {

	public UI_CanvasCameraPair pair;

	public PetItem petItemPrefab;

	public GameObject PetGridList;
	public Text NoPetText;

	List<PetItem> petList = new List<PetItem>();

	public Text CurrentPetNameText;
	public Image CurrentPetImage;

	public Toggle IntruderSideFilter;
	public Toggle MonsterSideFilter;

	bool IsConstructed = false;
	// Use this for initialization
	void Awake () {
		pair = GetComponent<UI_CanvasCameraPair>();
		pair.OnAdded += OnAddPair;
	}

	void OnAddPair()
	{
		if (IsConstructed) {
			RefreshList ();
		} else {
			ConstructPetList ();
		}

	}

	public void ConstructPetList(){

		int count = 0;

		for (int i = 0; i < PetDataManager.Instance.Count; i++) {
			var data = PetDataManager.Instance.GetPetDataIndex (i);

			// Items are created for every pet, owned or not, so RefreshList can later reveal newly
			// bought pets just by activating them.
			PetItem item = Instantiate<PetItem> (petItemPrefab);
			item.data = data;
			item.DataSetting ();
			item.gameObject.transform.SetParent (PetGridList.transform, false);
			item.transform.localScale = Vector3.one;
			item.transform.localPosition = Vector3.zero;
			item.OnSelected = OnSelectPet;

			if (GameParameter.Instance.playerData.IsOwnPet (data.petID - 1)) {
				if (!item.data.IsIntruder && MonsterSideFilter.isOn) {
					item.gameObject.SetActive (true);
					count++;
				} else if (item.data.IsIntruder && GameParameter.Instance.playerData.IsBuilt(6) && IntruderSideFilter.isOn) {
					item.gameObject.SetActive (true);
					count++;
				} else {
					item.gameObject.SetActive (false);
				}
			} else {
				item.gameObject.SetActive (false);
			}

			petList.Add (item);
		}

		if (count == 0) {
			NoPetText.gameObject.SetActive (true);
		} else {
			NoPetText.gameObject.SetActive (false);
		}

		if (count >= 10) {
			SocialServiceManager.ReportAchievement (Achievements.PET_COLLECTOR);
		}
		if (count >= 20) {
			SocialServiceManager.ReportAchievement (Achievements.PET_MANIA);
		}

		//rect size setting
		GridLayoutGroup grid = PetGridList.GetComponent<GridLayoutGroup> ();
		float parentHeight = grid.transform.parent.GetComponent<RectTransform> ().rect.height;
		// Cells are laid out two per row. For example, 5 shown pets with cell height 200 and
		// spacing 20 give 220 × 3 = 660. A result below the parent's height is raised to that
		// height.
		float setSize = (grid.cellSize.y + grid.spacing.y) * Mathf.Ceil (count / 2.0f);
		if (setSize < parentHeight) {
			setSize = parentHeight;
		}
		grid.GetComponent<RectTransform> ().sizeDelta = new Vector2(grid.GetComponent<RectTransform> ().sizeDelta.x, setSize);

		// Only the first build moves the grid down by half its new height; RefreshList changes the
		// height alone.
		grid.GetComponent<RectTransform>().localPosition = 
			new Vector3 (grid.GetComponent<RectTransform>().localPosition.x,
				-setSize/2,
				grid.GetComponent<RectTransform>().localPosition.z);

		IsConstructed = true;
	}

	public void RefreshList()
	{
		// Handles calls made before the panel was ever added, such as the one from
		// PetAcquisitionPanel.Show.
		if (!IsConstructed) {
			ConstructPetList ();
			return;
		}

		int count = 0;

		foreach (PetItem item in petList) {
			// Uses the same visibility rule as ConstructPetList. UpdateState runs only on items
			// that are shown, so hidden items keep their last colors.
			if (GameParameter.Instance.playerData.IsOwnPet (item.data.petID - 1)) {
				if (!item.data.IsIntruder  && MonsterSideFilter.isOn) {
					item.gameObject.SetActive (true);
					item.UpdateState ();
					count++;
				} else if (item.data.IsIntruder && GameParameter.Instance.playerData.IsBuilt(6) && IntruderSideFilter.isOn) {
					item.gameObject.SetActive (true);
					item.UpdateState ();
					count++;
				} else {
					item.gameObject.SetActive (false);
				}
			} else {
				item.gameObject.SetActive (false);
			}
		}

		NoPetText.gameObject.SetActive (count == 0);
		
		if (count >= 10) {
			SocialServiceManager.ReportAchievement (Achievements.PET_COLLECTOR);
		}
		if (count >= 20) {
			SocialServiceManager.ReportAchievement (Achievements.PET_MANIA);
		}

		//rect size setting
		GridLayoutGroup grid = PetGridList.GetComponent<GridLayoutGroup> ();
		float parentHeight = grid.transform.parent.GetComponent<RectTransform> ().rect.height;
		float setSize = (grid.cellSize.y + grid.spacing.y) * Mathf.Ceil (count / 2.0f);
		if (setSize < parentHeight)
			setSize = parentHeight;
		
		grid.GetComponent<RectTransform> ().sizeDelta = new Vector2(grid.GetComponent<RectTransform> ().sizeDelta.x, setSize);
		IsConstructed = true;
	}

	public void OnSelectPet(PetData data)
	{
		// Storing the ID before RefreshList lets each shown item's UpdateState mark this pet as
		// selected and all others as not selected.
		GameParameter.Instance.playerData.SelectedPetID = data.petID;
		CurrentPetImage.sprite = Singleton<SpriteData> .Instance.GetPetSprite (data.imagePath);
		CurrentPetNameText.text = data.petName;
		LobbyManager.Instance.SetCurrentPet ();
		GameParameter.Instance.SaveValues ();

		RefreshList ();
	}
}
