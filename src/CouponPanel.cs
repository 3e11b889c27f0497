/*
 * Redeems the code typed into inputField against the coupons from GameParameter. The first coupon
 * whose name matches exactly decides the result. It must be within its date window and not yet
 * marked as used in ObscuredPrefs under its own name. On success, coins and diamonds are added,
 * the lobby display is refreshed, a Korean reward message is shown and the panel hides itself.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;

public class CouponPanel : MonoBehaviour {
	public InputField inputField;

	private Coupon[] CouponArray;

	private void Start()
	{
		CouponArray = GameParameter.Instance.CouponArray;
	}

	private void Update()
	{
	}

	public void CheckCoupon()
    {
		bool bNoneCoupon = false;

        for (int i = 0; i < CouponArray.Length; i++)
        {
            if(CouponArray[i].CouponName == inputField.text)
            {
				// Both bounds are inclusive. The dates are parsed from text, so they must be in a
				// form DateTime.Parse accepts, like the long date strings Coupon defaults to.
				if(DateTime.Today >= DateTime.Parse(CouponArray[i].StartDate) && DateTime.Today <= DateTime.Parse(CouponArray[i].ExpireDate))
                {
					if (ObscuredPrefs.GetBool(CouponArray[i].CouponName) == false/* 쿠폰 사용 여부 */)
					{
						GameParameter.Instance.playerData.Coin += CouponArray[i].CoinAmount;
						LobbyUI.Instance.UpdateAsset(AssetType.Coin);
						GameParameter.Instance.playerData.Diamond += CouponArray[i].GemAmount;
						LobbyUI.Instance.UpdateAsset(AssetType.Diamond);

						// The coupon name is the prefs key, so each code can be redeemed once per
						// stored preferences.
						ObscuredPrefs.SetBool(CouponArray[i].CouponName, true);

						string rewardText = string.Empty;
						bool bCoin = false;
						bool bGem = false;

						// For CoinAmount 100 and GemAmount 5, the message becomes "100골드와 5다이아몬드가
						// 지급되었습니다.". If both amounts are 0, only " 지급되었습니다." is shown.
						if(CouponArray[i].CoinAmount > 0)
                        {
							bCoin = true;
							rewardText += CouponArray[i].CoinAmount + "골드";
                        }

						if(CouponArray[i].GemAmount > 0)
                        {
							if(bCoin == true)
                            {
								rewardText += "와 ";
                            }

							rewardText += CouponArray[i].GemAmount + "다이아몬드";
							bGem = true;
                        }

						if(bCoin == true || bGem == true)
                        {
							rewardText += "가";
                        }

						LobbyUI.Instance.ShowPopup(rewardText + " 지급되었습니다.", 3);
						bNoneCoupon = true;

						gameObject.SetActive(false);
						break;
					}
                    else
                    {
						LobbyUI.Instance.ShowPopup("이미 사용된 코드입니다.", 3);
						return;
					}
				}
                else
                {
					LobbyUI.Instance.ShowPopup("유효기간이 지난 코드입니다.", 3);
					return;
                }
            }
        }

        // The used and expired branches return early, so reaching here false means no coupon name
        // matched.
        if(bNoneCoupon == false)
        {
			LobbyUI.Instance.ShowPopup("사용 할 수 없는 코드입니다.", 3);
		}
	}
}
