// Stand-in for the AppsFlyer SDK for Unity (class AppsFlyer): accepts every call and drops what
// it is given; no conversion data ever arrives.
using System.Collections.Generic;

public static class AppsFlyer
{
	private static readonly string _appsFlyerId = System.Guid.NewGuid().ToString("N");

	public static void init(string devKey)
	{
	}

	public static void setAppID(string appleAppId)
	{
	}

	public static void setCurrencyCode(string currencyCode)
	{
	}

	public static void setGCMProjectNumber(string googleGCMNumber)
	{
	}

	public static void loadConversionData(string callbackObject, string callbackMethod, string callbackFailedMethod)
	{
	}

	public static string getAppsFlyerId()
	{
		return _appsFlyerId;
	}

	public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
	{
	}
}
