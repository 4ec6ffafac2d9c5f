/*
 * Stores subscriber groups keyed by unit event type, used by GlobalObservable for subscribing and
 * dispatching. The group list is created on first use, so every public method calls CheckForNull
 * first.
 */
using System.Collections.Generic;
using System.Linq;

namespace Observable
{
	public class ObserversModel
	{
		List<SubscriberModel> _observersList;

		public ObserversModel()
		{
		}

		void CheckForNull()
		{
			if (_observersList == null)
				_observersList = new List<SubscriberModel>();
		}

		/// <summary>
		/// Returns true only when the observer was appended to an existing group of this type. It
		/// returns false when there is no group of this type, and also when the observer is already
		/// in the group.
		/// </summary>
		bool AddObserverToExists(UnitEventType type, IObserver o)
		{
			foreach (var model in _observersList.Where(model => model.Type == type))
			{
				if (model.ObserversList.Contains(o))
					return false;
				model.ObserversList.Add(o);
				return true;
			}
			return false;
		}

		void AddObserverNotExist(UnitEventType type, IObserver o)
		{
			var subscriber = new SubscriberModel
			{
				ObserversList = new List<IObserver>(),
				Type = type
			};
			subscriber.ObserversList.Add(o);
			_observersList.Add(subscriber);
		}

		public void AddObserver(UnitEventType type, IObserver o)
		{
			CheckForNull();
			if (AddObserverToExists(type, o))
				return;
			AddObserverNotExist(type, o);
		}

		public List<IObserver> GetObserversList(UnitEventType type)
		{
			CheckForNull();

			// Returns the observer list of the first group with this type, or null if there is no
			// such group.
			return _observersList.Where(model => model.Type == type).Select(model => model.ObserversList).FirstOrDefault();
		}
	}
}
