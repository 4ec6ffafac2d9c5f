/*
 * Holds one ConcretePushSceneModel per NotificationType behind a process-wide instance.
 * PushManager replaces that instance with a copy read from JSON and writes it back out. Adding
 * creates the missing type entry, while removing only looks one up and does nothing if it is
 * absent.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PushNotifications.ScenesData
{
	[Serializable]
	public sealed class PushesScenesData
	{
		public List<ConcretePushSceneModel> AllPushesList;

		/// <summary>
		/// Set by SetInstance after loading, or created empty on the first GetInstance call.
		/// </summary>
		static PushesScenesData _instance;

		public PushesScenesData()
		{
		}

		public static PushesScenesData GetInstance()
		{
			return _instance ?? (_instance = new PushesScenesData());
		}

		public static void SetInstance(PushesScenesData newInstance)
		{
			_instance = newInstance;
		}

		/// <summary>
		/// AllPushesList is null after the parameterless constructor, and may be null after
		/// deserialization, so each public method calls this first.
		/// </summary>
		void CheckForNull()
		{
			if (AllPushesList == null)
			{
				AllPushesList = new List<ConcretePushSceneModel>();
			}
		}

		ConcretePushSceneModel CreateNewConcretePushSceneModel(NotificationType type)
		{
			var newModel = new ConcretePushSceneModel(type);
			AllPushesList.Add(newModel);
			return newModel;
		}

		/// <summary>
		/// Returns the first model of the given type. When none exists it returns null if
		/// needCreateNew is false, or appends a new empty model.
		/// </summary>
		ConcretePushSceneModel TryGetConcretePushSceneModel(NotificationType type, bool needCreateNew = true)
		{
			foreach (var pushSceneData in AllPushesList.Where(pushSceneData => pushSceneData.NotificationType == type))
				return pushSceneData;

			if (needCreateNew == false)
				return null;

			var newModel = CreateNewConcretePushSceneModel(type);
			return newModel;
		}

		public void AddNewData(int bestTime, NotificationType type)
		{
			CheckForNull();

			var pushSceneData = TryGetConcretePushSceneModel(type);
			pushSceneData.AddBestTime(bestTime);
		}

		public void RemoveOldData(NotificationType type)
		{
			CheckForNull();

			var pushSceneData = TryGetConcretePushSceneModel(type, needCreateNew: false);

			if (pushSceneData == null)
				return;

			pushSceneData.RemoveBestTime();
		}
	}
}
