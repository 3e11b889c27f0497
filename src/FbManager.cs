/*
 * Starts the Facebook SDK and forwards analytics events to it. Awake initializes the SDK or, if it
 * is already initialized, activates the app. Start subscribes to AnalyticsManager, so every app
 * event is logged with value 1 and every purchase with its price, currency and one parameter keyed
 * by item name.
 */
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;

public class FbManager : MonoBehaviour
{
    void Awake()
    {
        if (!FB.IsInitialized)
        {
            FB.Init(InitCallback, OnHideUnity);
        }
        else
        {
            FB.ActivateApp();
        }
    }

    /// <summary>
    /// Activation happens only after a successful init; a failure is only logged.
    /// </summary>
    private void InitCallback()
    {


        if (FB.IsInitialized)
        {
            FB.ActivateApp();
        }
        else
        {
            Debug.Log("Failed to Initialize the Facebook SDK");
        }
    }

    void OnHideUnity(bool isGameShown)
    {
    }

    void Start()
    {
        Singleton<AnalyticsManager>.Instance.OnAppEventReported += ReportAppEvent;
        Singleton<AnalyticsManager>.Instance.OnPurchaseEventReported += ReportAppPurchase;
    }

    void ReportAppEvent(string eventName)
    {
        FB.LogAppEvent(eventName, 1);
    }
	
    void ReportAppPurchase(string item_name, string id, float priceAmount, string priceCurrency)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();
        param[item_name] = id;
        FB.LogPurchase(priceAmount, priceCurrency, param);
    }

}
