using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The calendar of gifts, driven by CalendarWindowController: one CalendarItem per day (the
/// itemTransform cells), today's gift to take, earlier days to buy, and the month's reward for
/// opening every day. The buttons report to the controller through the events.
/// </summary>
public class CalendarWindowView : Window
{
	public Transform[] itemTransform;
	public Transform rewardTransform;

	[SerializeField] private UILabel monthLabel;
	[SerializeField] private UILabel daysCountLabel;
	[SerializeField] private UILabel rewardTitleLabel;
	[SerializeField] private UI2DSprite rewardSprite;
	[SerializeField] private UIButton rewardButton;
	[SerializeField] private GameObject rewardCollectedMark;

	public event Action<int> OnItemGetToday;
	public event Action<int> OnItemBuy;
	public event Action OnRewardGet;
	public event Action NextClicked;
	public event Action PrewClicked;

	private CalendarItem[] items;

	private CalendarItem[] Items
	{
		get
		{
			if (items == null)
			{
				items = new CalendarItem[itemTransform.Length];
				for (int i = 0; i < itemTransform.Length; i++)
				{
					items[i] = itemTransform[i].GetComponent<CalendarItem>();
					items[i].OnGetToday += id => { if (OnItemGetToday != null) OnItemGetToday(id); };
					items[i].OnBuy += id => { if (OnItemBuy != null) OnItemBuy(id); };
				}
			}
			return items;
		}
	}

	public override void OpenWindow(int id, Hashtable contentParams = null)
	{
		base.OpenWindow(id, null);
		iTween.ScaleFrom(gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.5f));
	}

	/// <summary>
	/// Shows the month: days past its length are hidden and opened days are gone; today (0 when the
	/// month is not the current one) can be taken, earlier days of the current or the previous
	/// month can be bought, later days wait.
	/// </summary>
	public void SetCalendarMonth(string title, List<int> openedItems, int today, int daysInMonth, int month)
	{
		monthLabel.text = title;
		var now = UnixTime.instance.DateTimeFromUnixTime();
		bool previousMonth = month == (now.Month == 1 ? 12 : now.Month - 1);

		var items = Items;
		for (int i = 0; i < items.Length; i++)
		{
			int day = i + 1;
			items[i].SetDefaultState();
			if (day > daysInMonth || openedItems.Contains(day))
			{
				NGUITools.SetActive(items[i].gameObject, false);
			}
			else if (day == today)
			{
				items[i].SetAvailable(true);
			}
			else if (day < today || (today == 0 && previousMonth))
			{
				items[i].SetAvailable(false);
			}
			else
			{
				items[i].SetUnavailable();
			}
		}
	}

	public void SetReward(Sprite sprite, string title, int rewardId)
	{
		rewardSprite.sprite2D = sprite;
		rewardTitleLabel.text = title;
	}

	public void SetRewardLocked(bool locked, bool collected)
	{
		rewardButton.isEnabled = !locked;
		NGUITools.SetActive(rewardCollectedMark, collected);
	}

	public void SetDaysCount(int openedDays, int daysInMonth)
	{
		daysCountLabel.text = openedDays + "/" + daysInMonth;
	}

	public void RewardClick()
	{
		SoundManager.Instance.PlaySingle("Click");
		if (OnRewardGet != null)
		{
			OnRewardGet();
		}
		SetRewardLocked(true, true);
	}

	public void NextClick()
	{
		SoundManager.Instance.PlaySingle("ArrowClick");
		if (NextClicked != null)
		{
			NextClicked();
		}
	}

	public void PrewClick()
	{
		SoundManager.Instance.PlaySingle("ArrowClick");
		if (PrewClicked != null)
		{
			PrewClicked();
		}
	}
}
