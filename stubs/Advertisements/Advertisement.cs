// Stand-in for Unity Ads (namespace UnityEngine.Advertisements). It initialises, but no ad is
// filled unless a test's own call (Advertisement.TestSetAdReady) makes one ready; Show then
// reports the result that call gave, and the ad is used up.
using System;
using System.Collections.Generic;

namespace UnityEngine.Advertisements
{
	public enum ShowResult
	{
		Failed,
		Skipped,
		Finished
	}

	public enum PlacementState
	{
		Ready,
		NotAvailable,
		Disabled,
		Waiting,
		NoFill
	}

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback { get; set; }

	}

	public static class Advertisement
	{
		/// <summary>Key of the default placement in the ready ads.</summary>
		private const string DefaultPlacement = "";

		private static readonly Dictionary<string, ShowResult> _ready = new Dictionary<string, ShowResult>();

		public static bool isInitialized { get; private set; }

		public static bool isSupported
		{
			get { return true; }
		}

		public static void Initialize(string gameId, bool testMode)
		{
			isInitialized = true;
		}

		/// <summary>
		/// For tests only: an ad is filled for the placement (null: the default one), and showing
		/// it reports the given result.
		/// </summary>
		public static void TestSetAdReady(string placementId, ShowResult result)
		{
			_ready[placementId ?? DefaultPlacement] = result;
		}

		public static bool IsReady()
		{
			return IsReady(null);
		}

		public static bool IsReady(string placementId)
		{
			return isInitialized && _ready.ContainsKey(placementId ?? DefaultPlacement);
		}

		public static PlacementState GetPlacementState()
		{
			return GetPlacementState(null);
		}

		public static PlacementState GetPlacementState(string placementId)
		{
			if (!isInitialized)
				return PlacementState.NotAvailable;
			return IsReady(placementId) ? PlacementState.Ready : PlacementState.NoFill;
		}

		public static void Show(ShowOptions showOptions)
		{
			Show(null, showOptions);
		}

		public static void Show(string placementId, ShowOptions showOptions)
		{
			string key = placementId ?? DefaultPlacement;
			ShowResult result;
			if (!IsReady(placementId) || !_ready.TryGetValue(key, out result))
				result = ShowResult.Failed;
			_ready.Remove(key);

			if (showOptions != null && showOptions.resultCallback != null)
				showOptions.resultCallback(result);
		}
	}
}

namespace UnityEngine.Advertisements.Android
{
	/// <summary>Unity Ads' Android part: src/ imports the namespace and calls nothing in it.</summary>
	public static class AndroidAdvertisement
	{
	}
}
