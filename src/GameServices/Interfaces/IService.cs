/*
 * Platform game-service contract that GameServiceController drives.
 */
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace GameServices.Interfaces
{
    public interface IService
    {
        Dictionary<LeaderboardType, string> GetLeaderboardIds();

        void ConnectToGameService(Action<bool> callback);

        void DisconnectFromGameService();
        string GetUserName();
        string GetUserPhotoLink();
        bool IsConnected();
        void LoadAllAchievements(Action<IAchievement[]> callback);
        void ShowAchievementWindow();
        /// <summary>
        /// The callback receives name, description, current steps and total steps, in the order
        /// GooglePlayService passes them.
        /// </summary>
        void GetAchievement(AchievementType type, Action<string, string, int, int> callback);
        /// <summary>
        /// The bool callbacks report whether the platform accepted the change.
        /// </summary>
        void SetAchievementProgress(AchievementType type, int steps, Action<bool> callback);
        void SetLeaderboardProgress(LeaderboardType type, int value, Action<bool> callback);
        void ShowLeaderboardWindow();
    }    
}
