/*
 * Shows the pet-acquired dialog. A caller first stores a pet with SetPetData and then calls Show.
 * Show registers the canvas pair with the UI controller, replays a scale-in tween and a sound,
 * fills in the pet's sprite, name, ability text and animator, may open the rating prompt, and
 * refreshes the pet management list. Update spins the light background every frame.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Analytics;

[RequireComponent(typeof(UI_CanvasCameraPair))]
public class PetAcquisitionPanel : Singleton<PetAcquisitionPanel> {

	public UI_CanvasCameraPair pair;

	public GameObject Dialog;
	public Image lightBG;

	public Image PetImage;
	public Text PetNameText;
	public Text PetAbilityText;
	public Animator UIAnimator;

	public AudioSource EventAudio;

	public PetManagePanel petManagePanel;

	PetData petData;
	public float rotateAmount = 30;
	public float speed = 1;
	// Use this for initialization
	void Awake () {
		pair = GetComponent<UI_CanvasCameraPair>();
	}

	public void SetPetData(PetData pet){
		petData = pet;
	}

	public void Show(){
		Singleton<UIController>.Instance.AddUI (pair);

		// DOComplete first finishes any running tween, so a repeated Show scales up from zero to
		// the dialog's final scale and not to a half-finished one.
		Dialog.transform.DOComplete();
		Dialog.transform.DOScale (Vector3.zero, 1.5f).From ();
		EventAudio.Play ();

		if(petData != null){
			PetImage.sprite = Singleton<SpriteData>.Instance.GetPetSprite(petData.imagePath);
			PetNameText.text = petData.petName;
			PetAbilityText.text = petData.abilityText.Replace("\\n", "\n");
			UIAnimator.runtimeAnimatorController = Resources.Load ("PetAni/"+petData.animatorName) as RuntimeAnimatorController;
			UIAnimator.Play ("UI_Idle");
		}else{
			
		}

		// The rating prompt is skipped for pet 19, and when no pet data is set.
		if(petData != null && petData.petID != (int)PetType.SlimeBaby){
			if(!GameParameter.Instance.UserDoRating && !GameParameter.Instance.LatingUsShown){
				RatingUsPanel.Instance.Show ();
			}
		}

		petManagePanel.RefreshList ();
	}

	void Update()
	{
		// Rotates around Z by speed degrees per second, so with speed 1 the light turns one degree
		// each second.
		lightBG.transform.Rotate (new Vector3 (0, 0, 1) * Time.deltaTime * speed);
	}
}
