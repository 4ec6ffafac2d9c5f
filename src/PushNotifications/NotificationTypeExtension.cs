/*
 * GetNotType compares exact classes only, so a subclass of a listed type yields None. None gets no
 * conditional and no unit comparer. Other kinds get InProduction, which keeps units whose current
 * recipe still has time left.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PushNotifications
{
	/// <summary>
	/// Which notification a unit type raises, which of its units count, and how times are chosen:
	/// the earliest finish wins, within a world and across worlds.
	/// </summary>
	public static class NotificationTypeExtension
	{
		public static NotificationType GetNotType<T>() where T : Unit
		{
			var type = typeof(T);
			if (type == typeof(FieldTile)) return NotificationType.Harvest;
			if (type == typeof(Animal)) return NotificationType.Animals;
			if (type == typeof(Building)) return NotificationType.Craft;
			if (type == typeof(Mining)) return NotificationType.Mining;
			if (type == typeof(Golden) || type == typeof(WalkenGolden) || type == typeof(Changer))
				return NotificationType.GoldenDecor;
			return NotificationType.None;
		}

		public static IPushConditional GetPushConditional<T>() where T : Unit
		{
			return GetNotType<T>() == NotificationType.None ? null : new InProduction();
		}

		/// <summary>
		/// Every kind, None included, combines two times with Math.Min; for example, 300 and 120
		/// give 120.
		/// </summary>
		public static Func<int, int, int> GetAlghoritm(this NotificationType type)
		{
			return Math.Min;
		}

		public static Comparison<Unit> GetComparer(this NotificationType type)
		{
			if (type == NotificationType.None)
				return null;
			// Units are ordered ascending by time left on their current recipe, so a unit with 60
			// left sorts before one with 600 left.
			return (a, b) => UnitExtensions.GetLeftTimeForCurrentRecipe(a).CompareTo(UnitExtensions.GetLeftTimeForCurrentRecipe(b));
		}

		public static Comparison<int> GetComparerWorlds(this NotificationType type)
		{
			return (a, b) => a.CompareTo(b);
		}

		private class InProduction : IPushConditional
		{
			public List<Unit> UpdateListWithConditions(List<Unit> units)
			{
				// A unit whose current recipe has zero or negative time left is dropped from the
				// list.
				return units.Where(unit => UnitExtensions.GetLeftTimeForCurrentRecipe(unit) > 0).ToList();
			}
		}
	}
}
