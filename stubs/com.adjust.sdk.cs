// Stand-in for the Adjust SDK for Unity (namespace com.adjust.sdk). The scripts import the
// namespace (UpgradeDataManager) but call nothing in it, so it holds only the SDK's entry class,
// empty; a call would be written as a log line, like the other analytics stand-ins.
namespace com.adjust.sdk
{
    public static class Adjust
    {
    }
}
