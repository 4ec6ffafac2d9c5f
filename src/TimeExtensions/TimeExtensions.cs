/*
 * Integer conversions between seconds, minutes and hours. Division truncates toward zero, and any
 * product below zero, whether from wrapping or from a negative argument, comes back as
 * int.MaxValue.
 */
namespace TimeExtensions
{
	public static class TimeExtensions
	{
		public static int ToHours(this int time)
		{
			return time / 3600;
		}

		public static int ToMinutes(this int time)
		{
			return time / 60;
		}

		public static int HoursToSeconds(this int time)
		{
			int result = (time * 3600 < 0) ? int.MaxValue : (time * 3600);
			return result;
		}

		public static int MinutesToSeconds(this int time)
		{
			int result = (time * 60 < 0) ? int.MaxValue : (time * 60);
			return result;
		}
	}
}
