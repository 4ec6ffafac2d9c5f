using System.Collections.Generic;

namespace PushNotifications
{
	/// <summary>
	/// Picks the units of one type that a notification should wait for.
	/// </summary>
	public interface IPushConditional
	{
		List<Unit> UpdateListWithConditions(List<Unit> units);
	}
}
