/*
 * On each enable, marks the shop item purchased if the no-ads purchase is recorded.
 */
using UnityEngine;

public class PurchaseChecker : MonoBehaviour
{
    public ShopItem item;
    private void OnEnable()
    {
        if (GameParameter.Instance.playerData.NoADPurchased == true)
        {
            item.SetPurchased();
        }
    }
}
