/*
 * Dialog that trades diamonds for coins at three fixed rates and enables each button only while
 * the player can afford it.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExchangeCoinPanel : BaseDialogPanelBehaviour
{
	public Button Item1;
	public Button Item2;
	public Button Item3;

	void OnEnable()
	{
		CheckAssetState();
	}

	/// <summary>
	/// Runs on enable and after each purchase attempt, so the buttons follow the balance.
	/// </summary>
	void CheckAssetState()
	{
		Item1.interactable = (int)Singleton<GameParameter>.Instance.playerData.Diamond >= 10;
		Item2.interactable = (int)Singleton<GameParameter>.Instance.playerData.Diamond >= 50;
		Item3.interactable = (int)Singleton<GameParameter>.Instance.playerData.Diamond >= 100;
	}

	public void PurchaseCoin(int id)
	{

		var isPurchased = false;

		// id 0 costs 10 for 1000 coins, id 1 costs 50 for 5500, and id 2 costs 100 for 12000. Any
		// other id, or too small a balance, buys nothing and plays no sound.
		if (id == 0)
		{
			if (Singleton<GameParameter>.Instance.playerData.Diamond >= 10)
			{
				Singleton<GameParameter>.Instance.playerData.Diamond -= 10;
				Singleton<PlayManager>.Instance.Coin += 1000;
				isPurchased = true;
			}
		}
		else if (id == 1)
		{
			if (Singleton<GameParameter>.Instance.playerData.Diamond >= 50)
			{
				Singleton<GameParameter>.Instance.playerData.Diamond -= 50;
				Singleton<PlayManager>.Instance.Coin += 5500;
				isPurchased = true;
			}
		}
		else if (id == 2)
		{
			if (Singleton<GameParameter>.Instance.playerData.Diamond >= 100)
			{
				Singleton<GameParameter>.Instance.playerData.Diamond -= 100;
				Singleton<PlayManager>.Instance.Coin += 12000;
				isPurchased = true;
			}
		}

		if (isPurchased)
		{
			Singleton<AudioManager>.Instance.PlaySFX(SFXType.GET_COIN);
		}
		
		
		CheckAssetState();
	}
}
