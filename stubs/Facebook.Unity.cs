// Stand-in for the Facebook SDK for Unity (namespace Facebook.Unity): Init succeeds and calls back
// at once; app events and purchases are written as log lines (UnityEngine.Debug.Log); nothing is
// sent and the game is never hidden.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Facebook.Unity
{
    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        public static void Init(Action onInitComplete, Action<bool> onHideUnity)
        {
            IsInitialized = true;
            UnityEngine.Debug.Log("FB.Init");
            onInitComplete?.Invoke();
        }

        public static void ActivateApp()
        {
            UnityEngine.Debug.Log("FB.ActivateApp");
        }

        public static void LogAppEvent(string logEvent, float? valueToSum)
        {
            UnityEngine.Debug.Log("FB.LogAppEvent " + logEvent + " " + valueToSum);
        }

        public static void LogPurchase(float logPurchase, string currency, Dictionary<string, object> parameters)
        {
            string data = parameters == null ? "" : string.Join(", ", parameters.Select(kv => kv.Key + "=" + kv.Value));
            UnityEngine.Debug.Log("FB.LogPurchase " + logPurchase + " " + currency + " {" + data + "}");
        }
    }
}
