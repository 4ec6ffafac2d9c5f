/*
 * Creates the push observer and the building-blocking observer and registers each of them with the
 * global observable, under the event types it lists.
 */
using System.Collections.Generic;

namespace Observable
{
	public static class ObserverFactory
	{
		/// <summary>
		/// Each call makes new observer instances, so calling it again registers extra handlers for
		/// the same events.
		/// </summary>
		public static void StartObservers()
		{
			var allObservers = CreateAllObservers();
			StartAllObservers(allObservers);
		}

		static IList<IObserver> CreateAllObservers()
		{
			var observers = new List<IObserver>();
			var pushObserver = new PushObserver();
			var blockingBuilding = new BlockingBuilding();
			observers.Add(pushObserver);
			observers.Add(blockingBuilding);

			return observers;
		}

		static void StartAllObservers(IList<IObserver> observers)
		{
			foreach (var observer in observers)
			{
				GlobalObservable.Instance.AddObserver(observer);
			}
		}
	}
}
