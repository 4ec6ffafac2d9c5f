// Stand-in for Google Play Games' PlayGamesPlatform: sign-in succeeds (its local user), score and achievement reports are accepted and kept for the session, the achievements and leaderboards UIs only log.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames.BasicApi;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();

        public ILocalUser localUser { get; } = new LocalUser();

        readonly Dictionary<string, Achievement> achievements = new Dictionary<string, Achievement>();
        readonly Dictionary<string, long> scores = new Dictionary<string, long>();

        /// <summary>
        /// The configuration is ignored here, whereas the real method sets it up for the instance.
        /// </summary>
        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
        }

        public static void Activate()
        {
            Social.Active = Instance;
        }

        /// <summary>
        /// The silent argument is ignored here.
        /// </summary>
        public void Authenticate(Action<bool> callback, bool silent = false)
        {
            localUser.Authenticate(callback);
        }

        public bool IsAuthenticated()
        {
            return ((LocalUser)localUser).authenticated;
        }

        public void SignOut()
        {
            ((LocalUser)localUser).authenticated = false;
        }

        public string GetUserImageUrl()
        {
            return null;
        }

        public Achievement GetAchievement(string achievementId)
        {
            if (!achievements.TryGetValue(achievementId, out var achievement))
                achievements[achievementId] = achievement = new Achievement { Name = achievementId, TotalSteps = 100 };
            return achievement;
        }

        public void LoadAchievements(Action<IAchievement[]> callback)
        {
            // The achievements handed back are empty objects with no id or progress, whereas the
            // real platform loads each achievement's data.
            callback(achievements.Keys.Select(id => (IAchievement)new PlayGamesAchievement()).ToArray());
        }

        public void ReportProgress(string achievementId, double progress, Action<bool> callback)
        {
            var achievement = GetAchievement(achievementId);
            achievement.CurrentSteps = Math.Max(achievement.CurrentSteps, (int)progress);
            achievement.IsUnlocked = achievement.CurrentSteps >= achievement.TotalSteps;
            callback(IsAuthenticated());
        }

        public void IncrementAchievement(string achievementId, int steps, Action<bool> callback)
        {
            var achievement = GetAchievement(achievementId);
            achievement.CurrentSteps += steps;
            achievement.IsUnlocked = achievement.CurrentSteps >= achievement.TotalSteps;
            callback(IsAuthenticated());
        }

        public void UnlockAchievement(string achievementId, Action<bool> callback)
        {
            GetAchievement(achievementId).IsUnlocked = true;
            callback(IsAuthenticated());
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            scores[board] = Math.Max(score, scores.TryGetValue(board, out var best) ? best : 0);
            callback(IsAuthenticated());
        }

        public void ShowAchievementsUI()
        {
            Debug.Log("Google Play Games: achievements UI (" + achievements.Count(a => a.Value.IsUnlocked) + " unlocked)");
        }

        public void ShowLeaderboardUI()
        {
            Debug.Log("Google Play Games: leaderboards UI (" + string.Join(", ", scores.Select(s => s.Key + " " + s.Value)) + ")");
        }
    }
}
