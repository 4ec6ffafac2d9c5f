/*
 * Pairs a best time with the scene active at construction. The empty constructor leaves WorldName
 * null and BestTime zero.
 */
using System;
using UnityEngine.SceneManagement;

namespace PushNotifications.ScenesData
{
	[Serializable]
	public class BestTimeWorldModel
	{
		public string WorldName;
		public int BestTime;

		public BestTimeWorldModel()
		{
		}

		public BestTimeWorldModel(int bestTime)
		{
			WorldName = GetWorldName();
			BestTime = bestTime;
		}

		public static string GetWorldName()
		{
			return SceneManager.GetActiveScene().name;
		}
	}
}
