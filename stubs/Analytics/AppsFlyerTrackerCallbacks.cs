// Stand-in for the AppsFlyer SDK's callback receiver (AppsFlyerTrackerCallbacks): no conversion
// data ever arrives, so its messages are never called, and what reaches it is dropped.
using UnityEngine;

public class AppsFlyerTrackerCallbacks : MonoBehaviour
{
	public void didReceiveConversionData(string conversionData)
	{
	}

	public void didReceiveConversionDataWithError(string error)
	{
	}
}
