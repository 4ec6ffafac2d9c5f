/*
 * A single shared dispatcher for unit events. AddObserver subscribes an observer to every event
 * type it returns from GetListForSubscribe. Notify then passes a unit event to each subscriber of
 * that type whose CheckForSkip returns false, in the order they subscribed.
 */
using System.Linq;

namespace Observable
{
	public class GlobalObservable : IObservable
	{
		private static readonly GlobalObservable instance;

		private ObserversModel _observersList;

		/// <summary>
		/// The static constructor creates the one instance on the first use of the type.
		/// </summary>
		static GlobalObservable()
		{
			instance = new GlobalObservable();
		}

		private GlobalObservable()
		{
		}

		public static GlobalObservable Instance
		{
			get { return instance; }
		}

		private void CheckForNull()
		{
			if (_observersList == null)
			{
				_observersList = new ObserversModel();
			}
		}


		public void AddObserver(IObserver o)
		{
			CheckForNull();
			var listForSubscribe = o.GetListForSubscribe();
			foreach (var unitEventType in listForSubscribe)
			{
				_observersList.AddObserver(unitEventType, o);
			}
		}

		public void RemoveObserver(IObserver o)
		{
		}

		public void Notify(Unit unit, UnitEventType type)
		{
			CheckForNull();
			var observers = _observersList.GetObserversList(type);
			// Null means nothing ever subscribed to this event type.
			if (observers == null)
				return;
			// CheckForSkip is evaluated lazily as the foreach loop runs, so each observer's skip
			// check happens just before its own handler.
			var observableObjects = observers.Select(observer => new
			                         {
				                         observer,
				                         skip = observer.CheckForSkip(unit, type)
			                         })
			                    .Where(a => !a.skip)
			                    .Select(a => a.observer);
			foreach (var observableObject in observableObjects)
			{
				observableObject.HandleEvent(unit, type);
			}
		}
	}
}
