/*
 * Leaderboard kinds, used as keys of IService's leaderboard ID map.
 */
using UnityEngine;

public enum LeaderboardType
{
    Experience,
    Farm,
    Trades,
}
