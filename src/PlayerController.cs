/*
 * Tracks the player's hit points against a maximum and mirrors them in a fill bar, a text label
 * and the game UI's low-HP warnings.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerController : MonoBehaviour {

	public int InitHP;
	public int CurrentHP;
	public Image HPBarImage;
	public Text HPText;


	public void SetHP (int current, int max) {
		InitHP = max;
		CurrentHP = current;

		UpdateHPBar ();
	}

	public void UpdateHPBar()
	{
		// The warnings show at or below a third of the maximum. With a maximum of 90, 30 HP shows
		// them and 31 does not.
		Singleton<GameUI>.Instance.LowHPWarningHPBG.gameObject.SetActive (CurrentHP <= InitHP / 3f);
		Singleton<GameUI>.Instance.LowHPWarningScreenImage.gameObject.SetActive (CurrentHP <= InitHP / 3f);
		HPBarImage.fillAmount = (float)CurrentHP / (float)InitHP;
		HPText.text = CurrentHP + " / " + InitHP;
	}

	public void TakeDamage(int damage, bool IsForce = false)
	{
		if (IsForce) {
			CurrentHP -= damage;
		} else {
			// An unforced hit is absorbed whole by an existing guard, which is destroyed. IsForce
			// bypasses the guard entirely.
			if(WeaponGuardManager.Instance.ShieldCreated)
			{
				WeaponGuardManager.Instance.DestroyGuard ();
			}else{
				CurrentHP -= damage;
			}
		}
		
		if (CurrentHP < 0)
			CurrentHP = 0;
		
		UpdateHPBar ();
	}

	public void HealingHP(int amount)
	{
		CurrentHP += amount;
		if (CurrentHP > InitHP)
			CurrentHP = InitHP;
		UpdateHPBar ();
	}
}
