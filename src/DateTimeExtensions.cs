/*
 * Returns midnight of the latest startOfWeek day on or before dt; a Wednesday with Sunday as the
 * start steps back three days.
 */
using System;

public static class DateTimeExtensions
{
	public static DateTime StartOfWeek(this DateTime dt, DayOfWeek startOfWeek)
	{
		int num = dt.DayOfWeek - startOfWeek;
		bool flag = num < 0;
		if (flag)
		{
			num += 7;
		}
		return dt.AddDays((double)(-1 * num)).Date;
	}
}
