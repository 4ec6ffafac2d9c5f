/*
 * Static front end for the platform game service. It forwards connection, profile, achievement and
 * leaderboard calls to one IService created in the static constructor. It also turns the service's
 * result callbacks into the static OnServiceConnect, OnServiceDisconnect, OnAchievementChange and
 * OnLeaderboardChange events. Progress updates and disconnect are skipped while not connected.
 */
using System;
using GameServices.Interfaces;
using GameServices.Services;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GameServices
{
    public static class GameServiceController
    {
        public static Action OnServiceConnect;
        public static Action OnServiceDisconnect;
        public static Action<AchievementType> OnAchievementChange;
        public static Action<LeaderboardType> OnLeaderboardChange;
        private static IService _service;

        static GameServiceController()
        {
            _service = new GooglePlayService();
        }

        public static void ConnectToService(Action<bool> callback = null)
        {
            if (IsConnected())
                return;
            // On success, achievements are loaded before OnServiceConnect fires; the caller's
            // callback receives the result in both cases.
            _service.ConnectToGameService((connect) =>
            {
                if (connect)
                {
                    LoadAllAchievements();
                    if (OnServiceConnect != null)
                        OnServiceConnect();
                }

                if (callback != null)
                    callback(connect);
            });
        }

        public static void DisconnectFromGameService()
        {
            if (!IsConnected())
                return;
            _service.DisconnectFromGameService();
            if (OnServiceDisconnect != null)
                OnServiceDisconnect();
        }

        public static bool IsConnected()
        {
            return _service.IsConnected();
        }

        public static string GetUserName()
        {
            return _service.GetUserName();
        }

        public static string GetUserPhotoLink()
        {
            return _service.GetUserPhotoLink();
        }

        private static void LoadAllAchievements(Action<IAchievement[]> callback = null)
        {
            if (!IsConnected())
                return;
            _service.LoadAllAchievements(callback);
        }

        public static void GetAchievement(AchievementType type, Action<string, string, int, int> callback)
        {
            _service.GetAchievement(type, callback);
        }

        public static void SetAchievementProgress(AchievementType type, int steps)
        {
            if (!IsConnected())
                return;
            // OnAchievementChange fires only when the service reports that the update was
            // accepted.
            _service.SetAchievementProgress(type, steps, (change) => { if (change && OnAchievementChange != null) OnAchievementChange(type); });
        }

        public static void SetLeaderboardProgress(LeaderboardType type, int value)
        {
            if (!IsConnected())
                return;
            _service.SetLeaderboardProgress(type, value, (change) => { if (change && OnLeaderboardChange != null) OnLeaderboardChange(type); });
        }

        /// <summary>
        /// Reports the saved score plus value, e.g. saved 40 plus 5 reports 45, with the saved
        /// score read before SetValue runs. Types without a saved entry are ignored, and the report
        /// is dropped when not connected.
        /// </summary>
        public static void SetLeaderboardProgressIncrement(LeaderboardType type, int value)
        {
            var data = LeaderBoardSaveManager.GetData(_service.GetLeaderboardIds());
            if (data != null && data.ContainsKey(type))
            {
                LeaderBoardSaveManager.SetValue(type, value);
                SetLeaderboardProgress(type, data[type] + value);
            }
        }

        /// <summary>
        /// The window calls go to the service without a connection check.
        /// </summary>
        public static void ShowAchievementWindow()
        {
            _service.ShowAchievementWindow();
        }

        public static void ShowLeaderboardWindow()
        {
            _service.ShowLeaderboardWindow();
        }
    }
}
