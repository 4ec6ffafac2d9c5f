/*
 * Connects unit production events to the stored push data. For a unit's runtime type it finds, by
 * reflection, the notification type and the condition filter. It then computes the finish time of
 * the unit that the type's comparer puts first, and adds that time for the current world or
 * removes the world's entry. LoadDataFromPrefs should run before any update or save, otherwise the
 * data starts from a fresh empty instance.
 */
using System;
using System.Reflection;
using LitJson;
using Object = UnityEngine.Object;
using PushesScenesData = PushNotifications.ScenesData.PushesScenesData;
using PrefsManager = SaveManagerNamespace.PrefsManager;

namespace PushNotifications
{
	public static class PushManager
	{
		public enum UpdateProductEnum
		{
			AddNewProduct,
			RemoveOldProduct
		}

		/// <summary>
		/// Leaves the current instance untouched when nothing is stored.
		/// </summary>
		public static void LoadDataFromPrefs()
		{
			var loadedJson = PrefsManager.GetObj(SaveManagerNamespace.PrefsTypes.PushData);
			if (loadedJson == null) return;

			string json = loadedJson.ToString();
			var loadedPushes = JsonMapper.ToObject<PushesScenesData>(json);
			PushesScenesData.SetInstance(loadedPushes);
		}

		public static void SaveDataFromPrefs()
		{
			var pushesData = PushesScenesData.GetInstance();
			var json = JsonMapper.ToJson(pushesData);
			PrefsManager.SetObj(SaveManagerNamespace.PrefsTypes.PushData, json);
		}

		public static void UpdateNot(Unit unit, UpdateProductEnum type)
		{
			var unitType = unit.GetType();

			var notType = GetNotType(unitType);
			var bestTime = GetBestTimeForCurScene(unitType, notType);

			if (type == UpdateProductEnum.RemoveOldProduct)
				PushesScenesData.GetInstance().RemoveOldData(notType);
			else
				PushesScenesData.GetInstance().AddNewData(bestTime, notType);
		}

		/// <summary>
		/// Returns -1 when the type has no condition, when no unit passes it, or when the type has
		/// no comparer. AddNewData then receives -1 as the time.
		/// </summary>
		static int GetBestTimeForCurScene(Type unitType, NotificationType notType)
		{
			var pushCond = GetPushCond(unitType);

			var unitList = UnitsManager.instance.GetUnitsByType(unitType);
			if (pushCond == null)
			{
				return -1;
			}

			var listWithWonditions = pushCond.UpdateListWithConditions(unitList);
			if (listWithWonditions.Count == 0)
			{
				return -1;
			}
			var unitSortComparer = notType.GetComparer();

			if (unitSortComparer == null)
			{
				CustomLogger.DebugLogger.Error(null, "alghoritmComparer is empty");
				return -1;
			}
			listWithWonditions.Sort(unitSortComparer);
			// The finish time is an absolute value: with a current time of 1000 and 300 left on
			// the recipe, the result is 1300.
			var leftTime = listWithWonditions[0].GetLeftTimeForCurrentRecipe();
			var bestTime = UnixTime.instance.GetNowTime() + leftTime;

			return bestTime;
		}

		static IPushConditional GetPushCond(Type unitType)
		{
			// GetMethod by name expects exactly one public static method with this name. Invoke is
			// called with null target and null arguments because that method is static and takes
			// no parameters.
			var informationMethod = typeof(NotificationTypeExtension).GetMethod(nameof(NotificationTypeExtension.GetPushConditional));
			var genericInformationMethod = informationMethod.MakeGenericMethod(unitType);
			var pushCondObj = genericInformationMethod.Invoke(null, null);

			// The `as` cast yields null if the returned object is not an IPushConditional, and
			// GetBestTimeForCurScene then returns -1.
			var pushCond = pushCondObj as IPushConditional;

			return pushCond;
		}

		static NotificationType GetNotType(Type unitType)
		{
			var informationMethod = typeof(NotificationTypeExtension).GetMethod(nameof(NotificationTypeExtension.GetNotType));
			var genericInformationMethod = informationMethod.MakeGenericMethod(unitType);
			var notTypeObj = genericInformationMethod.Invoke(null, null);

			// This unboxing cast throws if the generic method returns anything other than a
			// NotificationType.
			var notType = (NotificationType)notTypeObj;

			return notType;
		}
	}
}
