/*
 * Holds empty achievement and leaderboard id maps and returns the leaderboard map; it does not
 * implement IService as GooglePlayService does.
 */
using System.Collections.Generic;

namespace GameServices.Services
{
    public class GameCenterService
    {
        private readonly Dictionary<AchievementType, string> _achievemetsIds = new Dictionary<AchievementType, string>();
        private readonly Dictionary<LeaderboardType, string> _leaderboardsIds = new Dictionary<LeaderboardType, string>();
        
        public Dictionary<LeaderboardType, string> GetLeaderboardIds()
        {
            return _leaderboardsIds;
        }
    }
}
