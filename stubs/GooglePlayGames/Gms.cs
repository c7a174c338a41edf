// Stand-in for the Google Play services Java bindings that src/Com/Google/Android/Gms names and
// does not declare (Status, PendingResult, GoogleApiClient, the player-stats result object).
// Nothing in src/ calls them: there are no Google Play services on this device.
namespace Com.Google.Android.Gms.Common.Api
{
	public class Status
	{
	}

	public class GoogleApiClient
	{
	}

	public class PendingResult<R>
	{
	}
}

namespace Com.Google.Android.Gms.Games.Stats
{
	public class Stats_LoadPlayerStatsResultObject
	{
	}
}
