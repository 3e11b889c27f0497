// Stand-in for Unity Ads (namespace UnityEngine.Advertisements). The scripts only name the outcome
// of a shown ad (ShowResult.Finished, PurchaseCoinManager); they show their ads through
// GoogleMobileAds.Api, whose stand-in runs every shown ad to its end.
namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }
}
