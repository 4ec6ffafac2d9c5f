/*
 * Sets a building's replace.isStatic to true when production starts and back to false when it
 * finishes. Any unit that is not a Building is skipped through CheckForSkip.
 */
using System;
using System.Collections.Generic;

namespace Observable
{
	public class BlockingBuilding : IObserver
	{
		public BlockingBuilding()
		{
		}

		public void HandleEvent(Unit unit, UnitEventType type)
		{
			switch (type)
			{
				case UnitEventType.StartProduct:
					StartProduct(unit);
					break;
				case UnitEventType.FinishProduct:
					FinishProduct(unit);
					break;
				default:
					// Only the two production events are subscribed, so any other event type
					// reaching this switch throws.
					throw new ArgumentOutOfRangeException(nameof(type), type, null);
			}
		}

		static void StartProduct(Unit unit)
		{
			unit.replace.isStatic = true;
		}

		static void FinishProduct(Unit unit)
		{
			unit.replace.isStatic = false;
		}

		public IList<UnitEventType> GetListForSubscribe()
		{
			return UnitEventExtension.GetProductList();
		}

		public bool CheckForSkip(Unit unit, UnitEventType type)
		{
			return !(unit is Building);
		}
	}
}
