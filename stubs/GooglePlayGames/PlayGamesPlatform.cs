// Stand-in for Google Play Games' PlayGamesPlatform: nobody is signed in, sign-in fails, achievement and score reports report failure.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames.BasicApi;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();

        public ILocalUser localUser { get; } = new LocalUser();

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
        }

        public static void Activate()
        {
            Social.Active = Instance;
        }

        public void Authenticate(Action<bool> callback, bool silent = false)
        {
            localUser.Authenticate(callback);
        }

        public bool IsAuthenticated()
        {
            return false;
        }

        public void SignOut()
        {
        }

        public string GetUserImageUrl()
        {
            return null;
        }

        public Achievement GetAchievement(string achievementId)
        {
            return null;
        }

        public void LoadAchievements(Action<IAchievement[]> callback)
        {
            callback(new IAchievement[0]);
        }

        public void ReportProgress(string achievementId, double progress, Action<bool> callback)
        {
            callback(false);
        }

        public void IncrementAchievement(string achievementId, int steps, Action<bool> callback)
        {
            callback(false);
        }

        public void UnlockAchievement(string achievementId, Action<bool> callback)
        {
            callback(false);
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            callback(false);
        }

        public void ShowAchievementsUI()
        {
        }

        public void ShowLeaderboardUI()
        {
        }
    }
}
