/*
 * Returns midnight of the latest startOfWeek day on or before dt; a Wednesday with Sunday as the
 * start steps back three days.
 */
using System;

public static class DateTimeExtensions
{
	public static DateTime StartOfWeek(this DateTime dt, DayOfWeek startOfWeek)
	{
		int daysSinceStart = dt.DayOfWeek - startOfWeek;
		if (daysSinceStart < 0)
		{
			daysSinceStart += 7;
		}
		return dt.AddDays(-1 * daysSinceStart).Date;
	}
}
