/*
 * IService implementation on the Google Play Games plugin. Each call maps the game's
 * AchievementType or LeaderboardType to a platform id through a private dictionary and forwards to
 * PlayGamesPlatform.Instance. Results come back through the plugin's Action<bool> callbacks, which
 * GameServiceController uses to raise its change events.
 */
using System;
using System.Collections.Generic;
using GameServices.Interfaces;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine.SocialPlatforms;

namespace GameServices.Services
{
    public class GooglePlayService : IService
    {
        private readonly Dictionary<AchievementType, string> _achievemetsIds =
            new Dictionary<AchievementType, string>();

        /// <summary>
        /// Platform id for each leaderboard; a type missing here makes SetLeaderboardProgress
        /// throw. GameServiceController.SetLeaderboardProgressIncrement also passes this map to
        /// LeaderBoardSaveManager.
        /// </summary>
        private readonly Dictionary<LeaderboardType, string> _leaderboardsIds = new Dictionary<LeaderboardType, string>
        {
            {LeaderboardType.Farm, "LEADERBOARD_FARM_ID"},
            {LeaderboardType.Experience, "LEADERBOARD_EXPERIENCE_ID"},
            {LeaderboardType.Trades, "LEADERBOARD_TRADES_ID"}
        };

        public Dictionary<LeaderboardType, string> GetLeaderboardIds()
        {
            return _leaderboardsIds;
        }

        #region Social

        public void ConnectToGameService(Action<bool> callback)
        {
            PlayGamesPlatform.Instance.Authenticate(callback);
        }

        public void DisconnectFromGameService()
        {
            PlayGamesPlatform.Instance.SignOut();
        }

        /// <summary>
        /// Calls back only when the type has an id and the plugin returns an achievement; otherwise
        /// the callback is never invoked.
        /// </summary>
        public void GetAchievement(AchievementType type, Action<string, string, int, int> callback)
        {
            if (!_achievemetsIds.ContainsKey(type))
                return;
            Achievement achievement = PlayGamesPlatform.Instance.GetAchievement(_achievemetsIds[type]);

            if (achievement != null && callback != null)
                callback(achievement.Name, achievement.Description, achievement.CurrentSteps, achievement.TotalSteps);
        }

        public string GetUserName()
        {
            return PlayGamesPlatform.Instance.localUser.userName;
        }

        public string GetUserPhotoLink()
        {
            return PlayGamesPlatform.Instance.GetUserImageUrl();
        }

        /// <summary>
        /// GameServiceController guards its progress and disconnect calls with this check.
        /// </summary>
        public bool IsConnected()
        {
            return PlayGamesPlatform.Instance.IsAuthenticated();
        }


        /// <summary>
        /// Hands the plugin's achievement array to callback once loading finishes; a null callback
        /// is allowed.
        /// </summary>
        public void LoadAllAchievements(Action<IAchievement[]> callback)
        {
            PlayGamesPlatform.Instance.LoadAchievements((achievements) =>
            {
                for (int i = 0; i < achievements.Length; i++)
                {
                    PlayGamesAchievement achievement = (PlayGamesAchievement) achievements[i];
                }
                if (callback != null)
                    callback(achievements);
            });
        }

        /// <summary>
        /// An unknown type reports false and then throws ArgumentException, while a known id the
        /// plugin cannot resolve reports false and returns. Incremental achievements advance by
        /// steps; others are unlocked outright and steps is ignored.
        /// </summary>
        public void SetAchievementProgress(AchievementType type, int steps, Action<bool> callback)
        {
            if (!_achievemetsIds.ContainsKey(type))
            {
                callback(false);
                throw new ArgumentException("Achievement type not found");
            }

            Achievement achievement = PlayGamesPlatform.Instance.GetAchievement(_achievemetsIds[type]);
            if (achievement == null)
            {
                if (callback != null)
                    callback(false);
                return;
            }

            if (achievement.IsIncremental)
                PlayGamesPlatform.Instance.IncrementAchievement(_achievemetsIds[type], steps, callback);
            else
                PlayGamesPlatform.Instance.UnlockAchievement(_achievemetsIds[type], callback);
        }

        /// <summary>
        /// Reports value as the score for the mapped leaderboard; an unknown type reports false to
        /// the callback before throwing.
        /// </summary>
        public void SetLeaderboardProgress(LeaderboardType type, int value, Action<bool> callback)
        {
            if (!_leaderboardsIds.ContainsKey(type))
            {
                callback(false);
                throw new ArgumentException("Achievement type not found");
            }

            PlayGamesPlatform.Instance.ReportScore(value, _leaderboardsIds[type], callback);
        }

        public void ShowAchievementWindow()
        {
            PlayGamesPlatform.Instance.ShowAchievementsUI();
        }

        public void ShowLeaderboardWindow()
        {
            PlayGamesPlatform.Instance.ShowLeaderboardUI();
        }

        #endregion
    }
}
