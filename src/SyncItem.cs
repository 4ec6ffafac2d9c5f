/*
 * Shows one saved game on the sync screen: player name, level, gems, coins and save date. Start
 * finds the GameSyncWindow and sets the tooltips. Initialization fills the labels and marks
 * whether the save's version is usable. Choose either records this device id as the window's
 * choice and moves the single shine onto this row, or shows a message window for an invalid
 * version.
 */
using System;
using System.Collections;
using SaveManagerNamespace;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SyncItem : MonoBehaviour
{
	public UILabel name;

	public UILabel level;

	public UILabel gemsCount;

	public UILabel coinsCount;

	public UILabel buttonLabel;

	public GameObject shine;

	public UILabel timeLabel;

	public UISprite buttonBack;

	public UISprite back;

	public ClickTipOnCollider gemsTip;

	public ClickTipOnCollider coinsTip;

	public ClickTipOnCollider expTip;

	private string deviceId;

	private bool isValidVersion;

	private GameSyncWindow gameSyncWindow;

	private void Start()
	{
		// Choose and MakeShine depend on this reference, so they need Start to have run.
		gameSyncWindow = WindowManager.instance.GetWindow<GameSyncWindow>();

		timeLabel.GetComponent<ClickTipOnCollider>().InitializationPhoto(gameSyncWindow.gameObject, "Date");
		gemsTip.Initialization(gemsCount.gameObject, 27, false, false);
		coinsTip.Initialization(coinsCount.gameObject, 26, false, false);
		expTip.Initialization(level.gameObject, 29, false, false);
	}

	public void Initialization(int level, int exp, int gemsCount, int coinsCount, string name, int time, string deviceId, bool validVersion)
	{
		buttonLabel.text = Lang.localeDictionary["flash:1382952379978"];
		this.name.text = name;
		this.level.text = level.ToString();
		this.gemsCount.text = gemsCount.ToString();
		this.coinsCount.text = coinsCount.ToString();
		isValidVersion = validVersion;
		timeLabel.text = time.ToString();
		this.deviceId = deviceId;
		// A time of 0 means there is no save date. The row then uses the paper backing with a
		// localized text instead of a date.
		if (time == 0)
		{
			back.spriteName = "PaperBacking";
			timeLabel.text = Lang.localeDictionary["flash:1482919009899"];
		}
		else
		{
			back.spriteName = "ItemBacking";
			DateTime dateTime = UnixTime.instance.DateTimeFromUnixTime(time);
			// The date parts are not zero-padded. For example, Unix time for 5 March 2020 shows
			// "2020/3/5".
			timeLabel.text = dateTime.Year + "/" + dateTime.Month + "/" + dateTime.Day;
		}
		SetItemValidOrNot();
	}

	private void SetItemValidOrNot()
	{
		// Valid rows get a yellow button. Invalid rows get grey, with a matching label outline so
		// the button looks disabled.
		if (isValidVersion)
		{
			buttonBack.spriteName = "YellowButton";
			buttonBack.GetComponentInParent<UIButton>().normalSprite = "YellowButton";
			buttonLabel.effectColor = new Color32(159, 99, 0, byte.MaxValue);
		}
		else
		{
			buttonBack.spriteName = "GreyButtonSoft";
			buttonBack.GetComponentInParent<UIButton>().normalSprite = "GreyButtonSoft";
			buttonLabel.effectColor = new Color32(135, 135, 135, byte.MaxValue);
		}
	}

	public void Choose()
	{
		SoundManager.Instance.PlaySingle("Click");
		if (isValidVersion)
		{
			gameSyncWindow.choosedItemId = deviceId;
			MakeShine();
		}
		else
		{
			Hashtable contentParams = new Hashtable
			{
				{
					"title",
					Lang.localeDictionary["flash:1382952379725"]
				},
				{
					"message",
					Lang.localeDictionary["flash:1478012605529"]
				},
				{
					"incomeSprite",
					string.Empty
				}
			};
			WindowManager.instance.AddWindowToQueue<SimpleWindow>(WindowPriority.Normal, contentParams);
		}
	}

	private void MakeShine()
	{
		// Every row in the grid, this one included, loses its shine before this row's shine is
		// turned on. This keeps exactly one row marked as chosen.
		SyncItem[] componentsInChildren = gameSyncWindow.GetGrid().GetComponentsInChildren<SyncItem>();
		foreach (SyncItem syncItem in componentsInChildren)
		{
			NGUITools.SetActive(syncItem.shine, false);
		}
		NGUITools.SetActive(shine, true);
	}
}
