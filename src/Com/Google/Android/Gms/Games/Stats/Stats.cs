/*
 * Player statistics loaded through Stats.loadPlayerStats, which takes a GoogleApiClient and a
 * forceReload flag and returns a PendingResult; the load result exposes a PlayerStats object.
 */
namespace Com.Google.Android.Gms.Games.Stats
{
	public interface PlayerStats
	{
		float getAverageSessionLength();
		float getChurnProbability();
		/// <summary>
		/// Day, purchase and session counts are ints, while averages, probabilities, percentiles
		/// and projected spend are floats.
		/// </summary>
		int getDaysSinceLastPlayed();
		int getNumberOfPurchases();
		int getNumberOfSessions();
		float getSessionPercentile();
		float getSpendPercentile();
		float getSpendProbability();
		float getHighSpenderProbability();
		float getTotalSpendNext28Days();
	}

	public interface Stats
	{
		/// <summary>
		/// forceReload is passed through as given; the PendingResult is typed on
		/// Stats_LoadPlayerStatsResultObject.
		/// </summary>
		Com.Google.Android.Gms.Common.Api.PendingResult<Stats_LoadPlayerStatsResultObject> loadPlayerStats(Com.Google.Android.Gms.Common.Api.GoogleApiClient apiClient, bool forceReload);
	}

	public interface Stats_LoadPlayerStatsResult : Com.Google.Android.Gms.Common.Api.Result
	{
		PlayerStats getPlayerStats();
	}
}
