/*
 * Drives a monthly calendar in which each day can be opened once for items, days can be bought for
 * one gem, and a full month unlocks a month reward. Start defers setup to InvokedStart, which
 * takes the view, subscribes to its events, and loads opened days per month plus collected month
 * rewards from user JSON. With no saved days, it creates an empty list for each month in the
 * calendar config instead. ClearTheYear then drops data for months not yet reached.
 * InitializeContent pushes one month to the view, and ClickNext and ClickPrew move between months.
 * The static collections are handed out for saving.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LitJson;

public class CalendarWindowController : MonoBehaviour
{
    private static CalendarWindowController _instance;

    [SerializeField]
    private GameObject calendarShining;

    private CalendarWindowView _calendarView;
    private Transform[] itemTransform;
    private Transform rewardTransform;
    private int rewardId;
    /// <summary>
    /// CheckCalendar opens the calendar two seconds after the player reaches this level.
    /// </summary>
    private int calendarLevel = 4;
    /// <summary>
    /// Server date taken once in InvokedStart; month bounds and today's day come from it.
    /// </summary>
    private DateTime currDate;

    private int _currentMonth, _currentYear, _currentDay;
    public const int CalendarItemHardPrice = 1;

    private static Dictionary<int, List<int>> _openedMonth;
    public static List<int> collectedMonthReward;

    public static CalendarWindowController instance {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<CalendarWindowController>();
            }
            return _instance;
        }
    }

    private void Start()
    {
        // The 0.1 second delay runs setup after Start; if no view is found, no events are
        // subscribed and nothing is loaded.
        Invoke("InvokedStart", 0.1f);
    }

    private void InvokedStart()
    {
        _calendarView = WindowManager.instance.GetWindow<CalendarWindowView>();
        if (!_calendarView)
            return;

        itemTransform = _calendarView.itemTransform;
        rewardTransform = _calendarView.rewardTransform;

        currDate = UnixTime.instance.DateTimeFromUnixTime();
        
        _currentYear = currDate.Year;
        _currentMonth = currDate.Month;
        _currentDay = currDate.Day;

        _calendarView.OnItemGetToday += TryCollectSelected;
        _calendarView.OnItemBuy += TryBuySelected;
        _calendarView.OnRewardGet += GetReward;

        _calendarView.NextClicked += ClickNext;
        _calendarView.PrewClicked += ClickPrew;

        _openedMonth = new Dictionary<int, List<int>>();
        collectedMonthReward = new List<int>();
        // calendarGifts maps a month number string to opened day numbers, e.g. {"3":[1,2,5]} gives
        // _openedMonth[3] = [1,2,5].
        if (SceneGameData.instance.UserJson.Keys.Contains("calendarGifts")
            && SceneGameData.instance.UserJson["calendarGifts"] != null
            && SceneGameData.instance.UserJson["calendarGifts"].Count > 0)
        {
            JsonData monthGiftsData = SceneGameData.instance.UserJson["calendarGifts"];
            foreach (string month in monthGiftsData.Keys)
            {
                _openedMonth.Add(int.Parse(month), new List<int>());
                for (int i = 0; i < monthGiftsData[month].Count; i++)
                {
                    _openedMonth[int.Parse(month)].Add(int.Parse(monthGiftsData[month][i].ToString()));
                }
            }
        }
        else
        {
            // With no saved days, each month key in the config gets an empty list.
            JsonData jd = GameData.instance.jsonData["calendar"];
            foreach (string month in jd.Keys)
            {
                _openedMonth.Add(int.Parse(month), new List<int>());
            }
        }

        // The icon glows only in these worlds, and only while today's day is still unopened.
        if (WorldManager.instance.IsMainWorld || WorldManager.instance.IsAbandonedTown || WorldManager.instance.IsWinterfell || WorldManager.instance.IsWeather)
        {   
            NGUITools.SetActive(calendarShining, !IsTodayItemOpened());
        }

        if (SceneGameData.instance.UserJson.Keys.Contains("collectedReward")
            && SceneGameData.instance.UserJson["collectedReward"] != null
            && SceneGameData.instance.UserJson["collectedReward"].Count > 0)
        {
            JsonData receivedMonths = SceneGameData.instance.UserJson["collectedReward"];
            for (int i = 0; i < receivedMonths.Count; i++)
            {
                collectedMonthReward.Add(int.Parse(receivedMonths[i].ToString()));
            }
        }
        else
        {
            collectedMonthReward = new List<int>();
        }

        ClearTheYear();
    }


    /// <summary>
    /// Months 1 to 11 later than the current one lose their opened days and reward. For current
    /// month 3, months 4 to 11 are cleared; because 3 &gt; 2 and it is not December, January and
    /// December are cleared too. In January or February, December's data is kept.
    /// </summary>
    private void ClearTheYear()
    {
        for (int i = 1; i <= (int)CalendarMonth.November; i++)
        {
            if (i > _currentMonth)
            {
                if (_openedMonth[i].Count > 0)
                {
                    _openedMonth[i].Clear();
                }

                if (collectedMonthReward.Contains(i))
                {
                    collectedMonthReward.Remove(i);
                }
            }
        }

        if (_currentMonth > 2 && _currentMonth != (int)CalendarMonth.December)
        {
            if (_openedMonth[(int)CalendarMonth.January].Count > 0)
            {
                _openedMonth[(int)CalendarMonth.January].Clear();
            }

            if (_openedMonth[(int)CalendarMonth.December].Count > 0)
            {
                _openedMonth[(int)CalendarMonth.December].Clear();
            }

            if (collectedMonthReward.Contains((int)CalendarMonth.January))
            {
                collectedMonthReward.Remove((int)CalendarMonth.January);
            }

            if (collectedMonthReward.Contains((int)CalendarMonth.December))
            {
                collectedMonthReward.Remove((int)CalendarMonth.December);
            }
        }
    }

    /// <summary>
    /// lvl must be an integer string; only an exact match with calendarLevel schedules the window.
    /// </summary>
    public void CheckCalendar(string lvl)
    {
        int level = int.Parse(lvl);

        if (level == calendarLevel)
        {
            Invoke("StartInit", 2f);
        }
    }

    #region Работа с интерфейсом


    public bool IsTodayItemOpened()
    {
        // False when the month has no entry.
        return _openedMonth.ContainsKey(_currentMonth) && _openedMonth[_currentMonth].Contains(_currentDay);
    }

    public void DisableIconShining()
    {
        NGUITools.SetActive(calendarShining, false);
    }

    public void StartInit()
    {
        WindowManager.instance.AddWindowToQueue<CalendarWindowView>(WindowPriority.EndOfQueue);

        InitializeContent(_currentMonth);
    }

	private void InitializeContent(int month)
	{
		_currentMonth = month;

		var openedItems = _openedMonth[_currentMonth];

		var monthTitle = GameData.instance.jsonData["calendar"][_currentMonth.ToString()]["title"].ToString();

		// Today's day is passed only when the current month and year are the ones shown, otherwise
		// 0; the day count uses the year from currDate.
		_calendarView.SetCalendarMonth(monthTitle, openedItems, _currentMonth == currDate.Month && _currentYear == currDate.Year ? currDate.Day : 0, DateTime.DaysInMonth(currDate.Year, _currentMonth), _currentMonth);

		rewardId = int.Parse(GameData.instance.jsonData["calendar"][_currentMonth.ToString()]["reward"].ToString());

		var rewardTitle = GameData.instance.jsonData["storage"][rewardId.ToString()]["title"].ToString();

		Sprite rewardSprite = SpriteManager.instance.GetSprite(rewardId.ToString());

		_calendarView.SetReward(rewardSprite, rewardTitle, rewardId);

		CheckRewardAvailable();
	}

    private void TryCollectSelected(int calendarItemId)
    {
        GetReward(calendarItemId);
    }

    /// <summary>
    /// The gem is taken only if GetReward succeeded, that is, when the day was not already opened.
    /// </summary>
    private void TryBuySelected(int calendarItemId)
    {
        var rst = GetReward(calendarItemId);
        if (!rst)
        {
            return;
        }
        var statData = new StatData
        {
            StatType = StatisticType.actions,
            Controller = "Calendar",
            Action = "buy"
        };
        Stock.instance.Take(Sid.Gem, 1, statData);
    }



    /// <summary>
    /// Marks the day opened before granting, so a repeat click fails IsItemAvailable. The day
    /// number is also the 1-based index into itemTransform.
    /// </summary>
    private bool GetReward(int calendarItemId)
    {
        if (!IsItemAvailable(calendarItemId))
        {
            return false;
        }

		_openedMonth[_currentMonth].Add(calendarItemId);

		// items[day] is an object whose first key is the item id and whose value is the count,
		// e.g. {"12":3} adds 3 of item 12.
		var itemId = int.Parse(GameData.instance.jsonData["calendar"][_currentMonth.ToString()]["items"][calendarItemId.ToString()].Keys.First());
		var count = int.Parse(GameData.instance.jsonData["calendar"][_currentMonth.ToString()]["items"][calendarItemId.ToString()][itemId.ToString()].ToString());

        Stock.instance.Add(itemId, count);
        ShowReward(itemTransform[calendarItemId - 1], itemId, count);

        CheckRewardAvailable();
        return true;
    }
    #endregion

    #region Проверка, стоит ли доступность интерфейсу
    
    private bool IsItemAvailable(int calendarItemId)
	{
		var openedItems = _openedMonth[_currentMonth];
		return !openedItems.Contains(calendarItemId);
	}

	/// <summary>
	/// The reward stays locked until the opened count equals the days in the month; a month whose
	/// reward is already collected is locked with the second flag set.
	/// </summary>
	private void CheckRewardAvailable()
    {
        _calendarView.SetRewardLocked(_openedMonth[_currentMonth].Count != DateTime.DaysInMonth(_currentYear, _currentMonth), false);
        if (collectedMonthReward.Contains(_currentMonth))
        {
            _calendarView.SetRewardLocked(true, true);
        }
        _calendarView.SetDaysCount(_openedMonth[_currentMonth].Count, DateTime.DaysInMonth(_currentYear, _currentMonth));
    }
    #endregion

    /// <summary>
    /// Handler for OnRewardGet: adds one unit of the month's reward and records the month as
    /// collected; it does not check the lock itself.
    /// </summary>
    private void GetReward()
    {
        Stock.instance.Add(rewardId, 1);
        ShowReward(rewardTransform, rewardId, 1);
        collectedMonthReward.Add(_currentMonth);
    }

    private static void ShowReward(Transform parentTrans, int sid, int count)
    {
        var treasure = UITreasure.CreateSpawner(parentTrans.position);
        treasure.GenerateTreasure<UIDropItem>(sid, count);
    }
    #region нажатия на кнопки
    /// <summary>
    /// From December it wraps to January. Otherwise it stops once the shown month is past today's
    /// month: with today in May, May goes to June and June stays.
    /// </summary>
    private void ClickNext()
    {
        if (_currentMonth + 1 == (int)CalendarMonth.December + 1)
        {
            InitializeContent((int)CalendarMonth.January);
            return;
        }

        if (_currentMonth + 1 > currDate.Month + 1)
            return;

        InitializeContent(_currentMonth + 1);
    }

    /// <summary>
    /// From January it wraps to December. Otherwise it stops below today's month: with today in
    /// May, May goes to April and April stays.
    /// </summary>
    private void ClickPrew()
    {
        if (_currentMonth - 1 == 0)
        {
            InitializeContent((int)CalendarMonth.December);
            return;
        }

        if (_currentMonth - 1 < (currDate.Month - 1))
            return;

        InitializeContent(_currentMonth - 1);
    }
    #endregion

    /// <summary>
    /// Данные для сохранения
    /// </summary>
    public static Dictionary<int, List<int>> GetCalendarDataToSave()
    {
        // The live collection is returned, not a copy, so callers see and share every later
        // change.
        return _openedMonth;
    }

    public static List<int> GetRewardDataToSave()
    {
        return collectedMonthReward;
    }

}
