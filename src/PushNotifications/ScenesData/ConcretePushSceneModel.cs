/*
 * Keeps, for one notification type, a best finish time per game world and reduces them to a single
 * time across all worlds. Worlds are matched by the name from BestTimeWorldModel.GetWorldName(),
 * and an entry is created when a time is first added for the current world. NotificationType
 * supplies both the function that picks between two times and the comparer that orders them, so
 * this class decides nothing about which time wins.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PushNotifications.ScenesData
{
	[Serializable]
	public class ConcretePushSceneModel
	{
		public List<BestTimeWorldModel> WorldList;
		public NotificationType NotificationType;

		/// <summary>
		/// LitJson uses this constructor when PushManager.LoadDataFromPrefs rebuilds saved data,
		/// and then fills the fields from the JSON.
		/// </summary>
		public ConcretePushSceneModel()
		{
		}

		public ConcretePushSceneModel(NotificationType notificationType)
		{
			NotificationType = notificationType;
			WorldList = new List<BestTimeWorldModel>();
		}

		BestTimeWorldModel CreateBestTimeWorldModel(int bestTime)
		{
			var newWorld = new BestTimeWorldModel(bestTime);
			WorldList.Add(newWorld);
			return newWorld;
		}

		/// <summary>
		/// Returns the first entry whose WorldName equals the current world name. If there is none,
		/// it returns null when needCreate is false, or appends a new entry seeded with bestTime.
		/// </summary>
		BestTimeWorldModel TryGetBestTimeWorldModel(int bestTime = 0, bool needCreate = true)
		{
			var curSceneName = BestTimeWorldModel.GetWorldName();
			foreach (var bestTimeWorldModel in WorldList.Where(bestTimeWorldModel => bestTimeWorldModel.WorldName == curSceneName))
				return bestTimeWorldModel;

			if (needCreate == false)
				return null;

			var newWorld = CreateBestTimeWorldModel(bestTime);
			return newWorld;
		}

		public void AddBestTime(int bestTime)
		{
			var worldModel = TryGetBestTimeWorldModel(bestTime);
			var alghoritm = NotificationType.GetAlghoritm();
			// For a newly created entry both arguments are the same bestTime, so the entry keeps
			// that value.
			var chooseBestTime = alghoritm(worldModel.BestTime, bestTime);
			if (chooseBestTime != worldModel.BestTime)
			{
				worldModel.BestTime = chooseBestTime;
			}
		}

		public void RemoveBestTime()
		{
			var worldModel = TryGetBestTimeWorldModel();
			if (worldModel == null)
				return;
			WorldList.Remove(worldModel);
		}

		/// <summary>
		/// Returns 0 when no world has an entry. Otherwise it sorts a copy of the times with the
		/// type's world comparer and returns the first one.
		/// </summary>
		public int GetBestTimeForAllWorlds()
		{
			var timeList = WorldList.Select(curWorld => curWorld.BestTime).ToList();

			if (timeList.Count == 0)
				return 0;

			var sortedList = NotificationType.GetComparerWorlds();
			timeList.Sort(sortedList);

			return timeList[0];
		}
	}
}
