/*
 * Contract for unit-event observers: which event types to subscribe to, a per-event skip check,
 * and handling.
 */
using System.Collections.Generic;

namespace Observable
{
	public interface IObserver
	{
		IList<UnitEventType> GetListForSubscribe();
		bool CheckForSkip(Unit unit, UnitEventType type);
		void HandleEvent(Unit unit, UnitEventType type);
	}
}
