// Stand-in for Unity Ads (namespace UnityEngine.Advertisements). The scripts import the namespace
// (GameOverPanel) and name only the outcome of a shown ad, ShowResult; they show their ads through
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
