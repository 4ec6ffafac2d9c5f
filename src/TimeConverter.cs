/*
 * Splits a count of seconds into whole hours, the minutes inside the hour and the leftover
 * seconds. It then writes them either as zero-padded clock text or as counts followed by labels
 * from Lang.localeDictionary. Every public method repeats the same split through TimeExtensions
 * and CutHours.
 */
using TimeExtensions;
using UnityEngine;

public class TimeConverter : MonoBehaviour
{
	/// <summary>
	/// Hours and minutes appear only when positive, and seconds whenever not negative, each
	/// followed by a space. 3725 gives 1, 2 and 5 with their labels, and 3600 gives the hours then
	/// 0 seconds. -30 leaves out all three parts and returns an empty string.
	/// </summary>
	public static string timeToCuts(int time)
	{
		string text = string.Empty;
		int num = (int)Mathf.Floor((float)TimeExtensions.TimeExtensions.ToHours(time));
		int num2 = (int)Mathf.Floor((float)TimeConverter.CutHours(time));
		int num3 = (int)Mathf.Floor((float)(time - num.HoursToSeconds() - num2.MinutesToSeconds()));
		bool flag = num > 0;
		if (flag)
		{
			text = string.Concat(new object[]
			{
				text,
				num,
				" ",
				Lang.localeDictionary["flash:1382952379728"],
				" "
			});
		}
		bool flag2 = num2 > 0;
		if (flag2)
		{
			text = string.Concat(new object[]
			{
				text,
				num2,
				" ",
				Lang.localeDictionary["flash:1382952379729"],
				" "
			});
		}
		bool flag3 = num3 >= 0;
		if (flag3)
		{
			text = string.Concat(new object[]
			{
				text,
				num3,
				" ",
				Lang.localeDictionary["flash:1382952379730"],
				" "
			});
		}
		return text;
	}

	public static string timeToString(int time)
	{
		int num = (int)Mathf.Floor((float)TimeExtensions.TimeExtensions.ToHours(time));
		int num2 = (int)Mathf.Floor((float)TimeConverter.CutHours(time));
		int num3 = (int)Mathf.Floor((float)(time - num.HoursToSeconds() - num2.MinutesToSeconds()));
		// 3725 gives 01:02:05, and 100 or more hours keep every digit.
		return TimeConverter.toFormat(num) + ':' + TimeConverter.toFormat(num2) + ':' + TimeConverter.toFormat(num3);
	}

	public static string timeToMinutes(int time)
	{
		int num = (int)Mathf.Floor((float)TimeExtensions.TimeExtensions.ToHours(time));
		int num2 = (int)Mathf.Floor((float)TimeConverter.CutHours(time));
		int num3 = (int)Mathf.Floor((float)(time - num.HoursToSeconds() - num2.MinutesToSeconds()));
		// Hours are dropped, so 3725 and 7325 both give 02:05.
		return TimeConverter.toFormat(num2) + ':' + TimeConverter.toFormat(num3);
	}

	public static string timeToDays(int time)
	{
		int num = (int)Mathf.Floor((float)TimeExtensions.TimeExtensions.ToHours(time));
		int num2 = (int)Mathf.Floor((float)TimeConverter.CutHours(time));
		int num3 = (int)Mathf.Floor((float)(time - num.HoursToSeconds() - num2.MinutesToSeconds()));
		string result;
		// From 24 hours on, only whole days are shown: 90000 seconds is 25 hours and gives 1 with
		// the day label.
		bool flag = num >= 24;
		if (flag)
		{
			result = string.Concat(new object[]
			{
				num / 24,
				" ",
				Lang.localeDictionary["flash:1382952379727"]
			});
		}
		else
		{
			result = TimeConverter.toFormat(num) + ':' + TimeConverter.toFormat(num2) + ':' + TimeConverter.toFormat(num3);
		}
		return result;
	}

	public static string timeToDaysWithHours(int time)
	{
		int num = (int)Mathf.Floor((float)TimeExtensions.TimeExtensions.ToHours(time));
		string text;
		bool flag = num >= 24;
		if (flag)
		{
			text = num / 24 + " " + Lang.localeDictionary["flash:1382952379727"];
			// Only whole days are subtracted, so 93725 becomes 7325 and prints as one day,
			// then 2 hours, 2 minutes and 5 seconds.
			time -= (num / 24 * 24).HoursToSeconds();
			text = text + " " + TimeConverter.timeToCuts(time);
		}
		else
		{
			text = TimeConverter.timeToCuts(time);
		}
		return text;
	}

	private static string toFormat(int time)
	{
		string text = time.ToString();
		// Only one-character text is padded, so 5 becomes 05 while -5 stays -5.
		bool flag = text.Length == 1;
		string result;
		if (flag)
		{
			result = '0' + text;
		}
		else
		{
			result = text;
		}
		return result;
	}

	private static int CutHours(int time)
	{
		// 3725 % 3600 is 125, and dividing by 60 gives 2 minutes.
		return time % 3600 / 60;
	}
}
