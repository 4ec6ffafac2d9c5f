/*
 * Forwards the production start and finish of every unit to PushManager.UpdateNot, as an add or a
 * remove of the unit's push time. It never skips a unit.
 */
using System;
using System.Collections.Generic;
using PushNotifications;

namespace Observable
{
	public class PushObserver : IObserver
	{
		public PushObserver()
		{
		}

		public void HandleEvent(Unit unit, UnitEventType type)
		{
			switch (type)
			{
				case UnitEventType.StartProduct:
					PushManager.UpdateNot(unit, PushManager.UpdateProductEnum.AddNewProduct);
					break;
				case UnitEventType.FinishProduct:
					PushManager.UpdateNot(unit, PushManager.UpdateProductEnum.RemoveOldProduct);
					break;
				default:
					throw new ArgumentOutOfRangeException(nameof(type), type, null);
			}
		}

		public IList<UnitEventType> GetListForSubscribe()
		{
			return UnitEventExtension.GetProductList();
		}

		public bool CheckForSkip(Unit unit, UnitEventType type)
		{
			return false;
		}
	}
}
