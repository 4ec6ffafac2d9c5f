/*
 * Checks that StartOfWeek returns midnight of the latest given weekday, counting the same day.
 */
using System;
using Xunit;

public class GuestRewardWeekTests
{
	[Fact]
	public void WeekStartsOnTheLatestStartDayAtMidnight()
	{
		var wednesday = new DateTime(2026, 12, 16, 15, 30, 0);
		Assert.Equal(new DateTime(2026, 12, 13), wednesday.StartOfWeek(DayOfWeek.Sunday));
		Assert.Equal(new DateTime(2026, 12, 16), wednesday.StartOfWeek(DayOfWeek.Wednesday));
	}
}
