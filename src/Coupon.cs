/*
 * Holds one coupon's rewards, its code, and its start and expiry dates as text.
 */
using System;

[Serializable]
public class Coupon
{
	public int CoinAmount;
	public int GemAmount;
	public string CouponName = string.Empty;
	public string StartDate = DateTime.Today.ToLongDateString();
	public string ExpireDate = DateTime.Today.ToLongDateString();
}
