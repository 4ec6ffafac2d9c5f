/*
 * Shows the purchase packs for gems ("Reals") and coins in two grids, with arrows and centering to
 * switch between them. On open it decides whether a sale applies, from the "money"/"Android" game
 * data, the user level and a stored time. Then it centers on the requested currency. In a
 * time-limited sale a one-second countdown runs, and it can be corrected after a server time sync.
 * Listeners to OnFocusUpdate learn which currency is in view.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[IAPAttribute]
public class BankWindow : Window
{
	public GameObject bankItem;
	public GameObject realsGrid;
	public GameObject coinsGrid;
	public SharpScroll sharpScroll;

	LitJson.JsonData data;
	public UICenterOnChild center;
	public UIPanel panel;
	public Transform reals;
	public Transform coins;
	public GameObject[] arrows;
	public UILabel windowTitle;

	public string currentView; //coins || gems

	public UILabel specBttnLabel;
	public bool isSale;
	public GameObject timer;
	public UILabel timerLabel;
	public UILabel timerTitle;
	[SerializeField]
	private UISprite backInner;

	private int leftTime;
	private int endTime;

	private List<GameObject> itemsList;

	bool firstTime = true;

	/// <summary>
	/// Raised with true when gems are in view and false when coins are.
	/// </summary>
	public static event System.Action<bool> OnFocusUpdate;

	void Start()
	{
		itemsList = new List<GameObject>();
		timerTitle.text = Lang.localeDictionary["flash:1393581955601"];
		specBttnLabel.text = Lang.localeDictionary["flash:1478861830329"];
		NGUITools.SetActive(arrows[1], false);
		timerTitle.fontSize = timerTitle.text.Length < 10 ? 65 : 50;
	}

	/// <summary>
	/// Only storage entries of type Reals or Coins are used. They are ordered by id as strings,
	/// descending, so "99" comes before "100". Each one goes to the grid for its type.
	/// </summary>
	void InitItems()
	{
		data = GameData.instance.jsonData["storage"];
		List<string> storages = data.Keys
			.Where(storageId => data[storageId]["type"].ToString().Equals("Reals") ||
			                    data[storageId]["type"].ToString().Equals("Coins")).ToList();

		var orderedStorage = storages.OrderByDescending(sid => sid);

		foreach (var item in orderedStorage)
		{
			GameObject grid = data[item]["type"].ToString().Equals("Reals") ? realsGrid : coinsGrid;
			GameObject go = NGUITools.AddChild(grid, bankItem);
			objectsToClear.Add(go);
			go.GetComponent<BankItem>().Initialize(data[item], item, isSale);
		}

		coinsGrid.GetComponent<UIGrid>().Reposition();
		realsGrid.GetComponent<UIGrid>().Reposition();
	}

	void InitScroll()
	{
		firstTime = false;
		sharpScroll.InitializeScroll();
		sharpScroll.UpdatePages();

		sharpScroll.SetToDefault();
	}

	/// <summary>
	/// An arrow named "ToRight" moves to coins, and any other arrow moves to gems. arrows[0] is
	/// shown while gems are in view and arrows[1] while coins are.
	/// </summary>
	public void Scroll(GameObject arrow)
	{
		SoundManager.Instance.PlaySingle("ArrowClick");
		if (arrow.name == "ToRight")
		{
			NGUITools.SetActive(arrows[0], false);
			NGUITools.SetActive(arrows[1], true);
			currentView = "coins";
			center.CenterOn(coins);
			if (OnFocusUpdate != null)
			{
				OnFocusUpdate(false);
			}
		}
		else
		{
			NGUITools.SetActive(arrows[1], false);
			NGUITools.SetActive(arrows[0], true);
			currentView = "gems";
			center.CenterOn(reals);
			if (OnFocusUpdate != null)
			{
				OnFocusUpdate(true);
			}
		}
	}

	public void OpenSpecialVersion()
	{
		CloseWindow(false);
		SoundManager.Instance.PlaySingle("Click");
		WindowManager.instance.helper.OpenBankWindowSpecial(currentView);
	}


	/// <summary>
	/// The sale state is decided before waiting one frame, and the view is centered after it. Any
	/// currency other than "Coins" opens the gems view.
	/// </summary>
	public IEnumerator OpenBank(string currency)
	{
		CheckBonuseLevels();
		yield return new WaitForEndOfFrame();
		if (currency == "Coins")
		{
			currentView = "coins";
			NGUITools.SetActive(arrows[0], false);
			NGUITools.SetActive(arrows[1], true);
			center.CenterOn(coins);
			if (OnFocusUpdate != null)
			{
				OnFocusUpdate(false);
			}
		}
		else
		{
			currentView = "gems";
			NGUITools.SetActive(arrows[1], false);
			NGUITools.SetActive(arrows[0], true);
			center.CenterOn(reals);
			if (OnFocusUpdate != null)
			{
				OnFocusUpdate(true);
			}
		}
	}

	/// <summary>
	/// A sale starts when bonuses are enabled and the user level is listed. When enabled but not
	/// listed, the date range decides instead. If not enabled, isSale keeps its current value.
	/// </summary>
	void CheckBonuseLevels()
	{
		LitJson.JsonData bonusLevel = GameData.instance.jsonData["money"]["Android"];
		int duration = int.Parse(bonusLevel["duration"].ToString());
		int now = UnixTime.instance.GetNowTime();

		int enabled = int.Parse(bonusLevel["enabled"].ToString());
		int time = (int)SaveManagerNamespace.PrefsManager.GetObj(SaveManagerNamespace.PrefsTypes.TimeWhenBonusLevelTake);

		bool applicable = false;
		foreach (var item in bonusLevel["level"])
		{
			if (int.Parse(item.ToString()) == User.instance.userLevel)
			{
				applicable = true;
				break;
			}
		}

		// The window lasts duration hours from the stored time, so a duration of 2 ends it 7200
		// seconds later. CheckBonuseTime may replace this with date_to.
		endTime = time + (duration * 3600);

		NGUITools.SetActive(timer, false);

		if (enabled == 1)
		{
			if (applicable)
			{
				isSale = true;
			}
			else
			{
				CheckBonuseTime();
			}
		}

		// The sale layout uses a taller background and taller grid cells.
		if (isSale)
		{
			windowTitle.text = Lang.localeDictionary["flash:1382952380262"];
			Background.GetComponent<UISprite>().height = 650;
			backInner.height = 570;
			realsGrid.GetComponent<UIGrid>().cellHeight = 275;
			coinsGrid.GetComponent<UIGrid>().cellHeight = 275;
		}
		else
		{
			windowTitle.text = Lang.localeDictionary["flash:1382952379979"];
		}
	}

	void CheckBonuseTime()
	{
		LitJson.JsonData temp = GameData.instance.jsonData["money"]["Android"];
		int dateFrom = int.Parse(temp["date_from"].ToString());
		int dateTo = int.Parse(temp["date_to"].ToString());
		int now = UnixTime.instance.GetNowTime();

		// The sale is active only strictly between date_from and date_to, and the timer counts
		// down to date_to.
		if (now > dateFrom && now < dateTo)
		{
			endTime = dateTo;
			leftTime = endTime - UnixTime.instance.GetNowTime();
			NGUITools.SetActive(timer, true);
			StartCoroutine(UpdateTimer());
			isSale = true;
		}
		else
		{
			NGUITools.SetActive(timer, false);
			isSale = false;
		}
	}

	public override void RefreshTime()
	{
		base.RefreshTime();
		// Recomputes the remaining seconds after a server time sync, so the countdown below
		// resumes from the corrected value.
		leftTime = endTime - UnixTime.instance.GetNowTime();
	}

	/// <summary>
	/// Ticks down once per second. When it reaches 0 the sale ends, the timer hides and the window
	/// closes.
	/// </summary>
	IEnumerator UpdateTimer()
	{
		while (leftTime > 0)
		{
			leftTime--;
			timerLabel.text = TimeConverter.timeToString(leftTime);
			yield return new WaitForSeconds(1);
		}
		isSale = false;
		NGUITools.SetActive(timer, false);
		CloseWindow(false);
	}

	public void CheckArrow(float x)
	{
		// A scroll position above -500 counts as the gems view, and anything else as coins.
		if (x > -500)
		{
			currentView = "gems";
			NGUITools.SetActive(arrows[1], false);
			NGUITools.SetActive(arrows[0], true);
			if (OnFocusUpdate != null)
			{
				OnFocusUpdate(true);
			}
		}
		else
		{
			currentView = "coins";
			NGUITools.SetActive(arrows[0], false);
			NGUITools.SetActive(arrows[1], true);
			if (OnFocusUpdate != null)
			{
				OnFocusUpdate(false);
			}
		}
	}

	public override void OpenWindow(int id, Hashtable contentParams)
	{
		base.OpenWindow(id, null);
		// OpenBank is started by name, with the requested currency as its argument.
		StartCoroutine("OpenBank", contentParams["currency"]);
		InitItems();
		// On first open, scroll setup is delayed by 0.01 seconds. Later opens only refresh the
		// pages and reset the position.
		if (firstTime)
		{
			Invoke("InitScroll", 0.01f);
		}
		else
		{
			sharpScroll.UpdatePages();
			sharpScroll.SetToDefault();
		}
		// CloseWindow removes this handler.
		UnixTime.OnServerTimeSync += RefreshTime;
	}

	public override void CloseWindow(bool CascadeClose = false)
	{
		base.CloseWindow(CascadeClose);
		StopCoroutine("UpdateTimer");
		ClearObjects();
		UnixTime.OnServerTimeSync -= RefreshTime;
	}
}
