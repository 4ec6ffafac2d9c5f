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
		int hours = TimeExtensions.TimeExtensions.ToHours(time);
		int minutes = TimeConverter.CutHours(time);
		int seconds = (int)Mathf.Floor((float)(time - hours.HoursToSeconds() - minutes.MinutesToSeconds()));
		if (hours > 0)
		{
			text = text + hours + " " + Lang.localeDictionary["flash:1382952379728"] + " ";
		}
		if (minutes > 0)
		{
			text = text + minutes + " " + Lang.localeDictionary["flash:1382952379729"] + " ";
		}
		if (seconds >= 0)
		{
			text = text + seconds + " " + Lang.localeDictionary["flash:1382952379730"] + " ";
		}
		return text;
	}

	public static string timeToString(int time)
	{
		int hours = TimeExtensions.TimeExtensions.ToHours(time);
		int minutes = TimeConverter.CutHours(time);
		int seconds = (int)Mathf.Floor((float)(time - hours.HoursToSeconds() - minutes.MinutesToSeconds()));
		// 3725 gives 01:02:05, and 100 or more hours keep every digit.
		return TimeConverter.toFormat(hours) + ':' + TimeConverter.toFormat(minutes) + ':' + TimeConverter.toFormat(seconds);
	}

	public static string timeToMinutes(int time)
	{
		int hours = TimeExtensions.TimeExtensions.ToHours(time);
		int minutes = TimeConverter.CutHours(time);
		int seconds = (int)Mathf.Floor((float)(time - hours.HoursToSeconds() - minutes.MinutesToSeconds()));
		// Hours are dropped, so 3725 and 7325 both give 02:05.
		return TimeConverter.toFormat(minutes) + ':' + TimeConverter.toFormat(seconds);
	}

	public static string timeToDays(int time)
	{
		int hours = TimeExtensions.TimeExtensions.ToHours(time);
		int minutes = TimeConverter.CutHours(time);
		int seconds = (int)Mathf.Floor((float)(time - hours.HoursToSeconds() - minutes.MinutesToSeconds()));
		string result;
		// From 24 hours on, only whole days are shown: 90000 seconds is 25 hours and gives 1 with
		// the day label.
		if (hours >= 24)
		{
			result = hours / 24 + " " + Lang.localeDictionary["flash:1382952379727"];
		}
		else
		{
			result = TimeConverter.toFormat(hours) + ':' + TimeConverter.toFormat(minutes) + ':' + TimeConverter.toFormat(seconds);
		}
		return result;
	}

	public static string timeToDaysWithHours(int time)
	{
		int hours = TimeExtensions.TimeExtensions.ToHours(time);
		string text;
		if (hours >= 24)
		{
			text = hours / 24 + " " + Lang.localeDictionary["flash:1382952379727"];
			// Only whole days are subtracted, so 93725 becomes 7325 and prints as one day,
			// then 2 hours, 2 minutes and 5 seconds.
			time -= (hours / 24 * 24).HoursToSeconds();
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
		string result;
		if (text.Length == 1)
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
