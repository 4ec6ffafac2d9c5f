// Stand-in for the Google Play services Java wrapper types the game's Stats interfaces name (names only; no service behind them).
namespace Com.Google.Android.Gms.Common.Api
{
    public class GoogleApiClient
    {
    }

    public class PendingResult<R>
    {
    }

    public class Status
    {
    }
}

namespace Com.Google.Android.Gms.Games.Stats
{
    public class Stats_LoadPlayerStatsResultObject
    {
    }

    public interface PlayerStats
    {
    }
}
