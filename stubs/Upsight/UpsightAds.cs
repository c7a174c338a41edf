// Stand-in for the Upsight SDK's ads (namespace UpsightSDK.Ads): src/ imports the namespace and
// calls nothing in it, so it holds no ads and shows none.
namespace UpsightSDK.Ads
{
	public static class UpsightAds
	{
	}
}
