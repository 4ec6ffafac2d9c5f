/*
 * Contract for a game-services backend: connecting and disconnecting, the user's name and photo
 * link, achievement and leaderboard progress, and their built-in windows. Slow calls report back
 * through Action callbacks instead of return values, and the interface is internal to its
 * assembly.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GameServices.Interfaces {

	interface IService {

		Dictionary<LeaderboardType, string> GetLeaderboardIds ();

		void ConnectToGameService (Action<bool> callback);

		string GetUserName ();

		string GetUserPhotoLink ();

		bool IsConnected ();

		void LoadAllAchievements (Action<IAchievement[]> callback);

		void GetAchievement (AchievementType type, Action<string, string, int, int> callback);

		void SetAchievementProgress (AchievementType type, int steps, Action<bool> callback);

		void SetLeaderboardProgress (LeaderboardType type, int value, Action<bool> callback);

		void ShowAchievementWindow ();

		void ShowLeaderboardWindow ();

		void DisconnectFromGameService ();
	}
}
