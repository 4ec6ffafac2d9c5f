/*
 * Keeps one start and end time per advertising type in a singleton and reports whether that event
 * is running. AddEvent stores or replaces the model. EventIsStarted looks the model up and
 * refreshes its IsStarted flag against the current time from UnixTime.instance, returning false
 * for unknown types.
 */
using System.Collections.Generic;

namespace Advertising
{
	public class AdvertisingEvents
	{
		private static readonly AdvertisingEvents instance = new AdvertisingEvents ();

		public static AdvertisingEvents Instance {
			get { return instance; }
		}

		private AdvertisingEvents ()
		{
		}

		private  Dictionary<AdvertisingType, EventModel> events;

		public void AddEvent(EventModel model, AdvertisingType type)
		{
			if (events == null) {
				events = new Dictionary<AdvertisingType, EventModel> ();
			}

			if(!events.ContainsKey(type))
			{
				events.Add (type, model);
			}
			else
			{
				events [type] = model;
			}
		}

		private EventModel GetEventInfo(AdvertisingType type)
		{
			EventModel result = null;

			if (events == null) {
				events = new Dictionary<AdvertisingType, EventModel> ();
			}

			if(events.ContainsKey(type))
			{
				result = events [type];
			}

			return result;
		}

		private static void UpdateStarted(EventModel model)
		{
			if (model == null) {
				return;
			}

			int nowTime = UnixTime.instance.GetNowTime ();
			int dife = model.DataBegin - nowTime;

			// With begin 100 and end 200, at 150 the flag becomes true and at 250 the end check
			// below clears it; before 100 the flag keeps whatever it held.
			if (dife < 0) 
			{
				model.IsStarted = true;
			}

			dife = model.DataEnded - nowTime;

			if (dife < 0) {
				model.IsStarted = false;
			}
		}

		public bool EventIsStarted(AdvertisingType type)
		{
			bool result = false;
			EventModel model = GetEventInfo (type);

			if (model != null) {
				UpdateStarted (model);
				result = model.IsStarted;	
			}

			return result;
		}
	}

	public class EventModel
	{
		public bool IsStarted;
		public int DataBegin;
		public int DataEnded;
	}
}
