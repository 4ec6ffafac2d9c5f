/*
 * Pairs one unit event type with the observers subscribed to it.
 */
using System.Collections.Generic;

namespace Observable
{
	public class SubscriberModel
	{
		public UnitEventType Type;
		public List<IObserver> ObserversList;

		public SubscriberModel()
		{
		}
	}
}
