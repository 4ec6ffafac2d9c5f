/*
 * Enums for leaderboard queries: which collection, which timespan, and where the listing starts.
 * All three number their members from 1, so a zero value, which is what an unset field of these
 * types holds, names no member and has to be set before use.
 */
using System.Linq;
using UnityEngine;

namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// Represents the collections of leaderboards.
    /// </summary>
    public enum LeaderboardCollection
    {
        /// <summary>
        /// Represents the collection of public leaderboards.
        /// </summary>
        Public = 1,
        /// <summary>
        /// Represents the collection of social leaderboards.
        /// </summary>
        Social = 2
    }

    /// <summary>
    /// Represents the timespans that scores occur in.
    /// </summary>
    public enum LeaderboardTimeSpan
    {
        /// <summary>
        /// Represents the timespan of 1 day.
        /// </summary>
        Daily = 1,
        /// <summary>
        /// Represents the timespan of 7 days.
        /// </summary>
        Weekly = 2,
        /// <summary>
        /// Represents all of time.
        /// </summary>
        AllTime = 3,
    }

    /// <summary>
    /// The position to start a query from, as there are a potentially infinite
    /// number of scores on a leaderboard.
    /// </summary>
    public enum LeaderboardStart
    {
        /// <summary>
        /// Values 1 and 2 are set explicitly, so they stay fixed if members are added or reordered.
        /// </summary>
        TopScores = 1,
        PlayerCentered = 2
    }
}
