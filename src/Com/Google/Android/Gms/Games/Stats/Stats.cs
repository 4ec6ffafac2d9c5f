using Com.Google.Android.Gms.Common.Api;

namespace Com.Google.Android.Gms.Games.Stats
{
    /// <summary>
    /// Interface for retrieving a user's stats.
    /// </summary>
    public interface Stats
    {
        /// <summary>
        /// Asynchronously retrieves the user's stats for the application.
        /// </summary>
        PendingResult<Stats_LoadPlayerStatsResultObject> loadPlayerStats(GoogleApiClient apiClient, bool forceReload);
    }
}
