/*
 * Logs app events and relays them to subscribed handlers. It also relays purchase events together
 * with the product's store currency. With no subscribers, reports go nowhere.
 */
using System;
using UnityEngine;

public class AnalyticsManager : Singleton<AnalyticsManager> {

    public Action<string> OnAppEventReported;
    public Action<string, string, float, string> OnPurchaseEventReported;

    public void ReportAppEvent(string EventName)
    {
        Debug.Log("Event 발생 : " + EventName);

        if (OnAppEventReported != null)
        {
            OnAppEventReported(EventName);
        }
    }

    public void ReportPurchase(string item_name, string item_id, float priceAmount)
    {
        // Needs InAppPurchaser to be initialized, because the currency code comes from the store's
        // product metadata.
        string currencyCode = Singleton<InAppPurchaser>.Instance.GetCurrency(item_id);

        if (OnPurchaseEventReported != null)
        {
            OnPurchaseEventReported(item_name, item_id, priceAmount, currencyCode);
        }
    }
}
