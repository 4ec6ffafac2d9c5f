/*
 * Fills one daily quest row from DailyQuestManager data: the progress label, the complete or
 * reward state, the icon, the reward grid, and the list of unit sids returned by GetTweenUnitSid.
 * Init must run before any other member, because all of them read the cached quest JSON, target
 * sid and quest id it stores. Help passes the quest's event, find value and controller to
 * SearchUnitModule.HelpSwitcher and closes the daily quest window. For "gift" quests whose target
 * is already in stock, OnSellClick hands the items over directly.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using CustomLogger;
using SearchUnit;

public class DailyMissionItem : MonoBehaviour, IMissionItem
{
	[SerializeField] private GameObject sellItemsButton;
	[SerializeField] private GameObject complete;
	[SerializeField] private GameObject reward;
	[SerializeField] private GameObject rewardItem;
	[SerializeField] private GameObject rewardGrid;
	[SerializeField] private UI2DSprite sprite;
	[SerializeField] private UILabel sellItemsLabel;
	[SerializeField] private UILabel itemNeedHave;
	[SerializeField] private UILabel description;
	[SerializeField] private UILabel rewardLabel;

	private List<int> tweenUnitSid;

	private JsonData data;
	private int find;
	private int sid;
	private string qId;

	private int _have;
	private int _need;

	public void Init(int itemNum)
	{
		rewardLabel.text = Lang.localeDictionary["flash:1382952380000"];
		qId = DailyQuestManager.instance.GetQuestIdByNumber(itemNum);
		data = DailyQuestManager.instance.GetQuestItem(qId);
		find = int.Parse(data["find"].ToString());
		_have = DailyQuestManager.instance.GetQuestProgress(qId);
		_need = int.Parse(data["need"].ToString());
		// The label shows progress against the raw "need" value, for example "3/10".
		itemNeedHave.text = _have + "/" + data["need"];

		if (_have >= _need)
		{
			NGUITools.SetActive(complete, true);
			NGUITools.SetActive(reward, false);
		}
		else
		{
			NGUITools.SetActive(complete, false);
			NGUITools.SetActive(reward, true);
		}

		var isComplete = DailyQuestManager.instance.GetQuestProgress(qId) >= _need;
		// The sell button appears only for unfinished "gift" quests when stock already holds at
		// least the needed amount of the first target sid; the description is then blanked.
		if (GetEvent() == "gift" && Stock.instance.GetMaterialCount(int.Parse(data["target"][0].ToString())) >= _need && !isComplete)
		{
			NGUITools.SetActive(sellItemsButton, true);
			sellItemsButton.GetComponent<UIButton>().isEnabled = _have < _need;
			sellItemsLabel.text = Lang.localeDictionary["flash:1443188488951"];
			description.text = string.Empty;
		}
		else
			description.text = data["title"].ToString();


		if (data["target"] != null)
		{
			sid = int.Parse(data["target"][0].ToString());
			var isEtherplant = 0;
			// For an Etherplant target with "outs", the icon uses the first key of "outs" instead
			// of the target sid. A parsed value of zero falls back to the target sid.
			if (GameData.instance.jsonData["storage"][sid.ToString()].Keys.Contains("type") &&
			    GameData.instance.jsonData["storage"][sid.ToString()]["type"].ToString() == "Etherplant" && GameData.instance.jsonData["storage"][sid.ToString()].Keys.Contains("outs"))
			{
				var outs = GameData.instance.jsonData["storage"][sid.ToString()]["outs"].Keys;
				var arr = new string[outs.Count];
				outs.CopyTo(arr, 0);
				isEtherplant = int.Parse(arr[0]);
			}

			sprite.sprite2D = SpriteManager.instance.GetSprite((isEtherplant != 0) ? isEtherplant.ToString() : sid.ToString());
		}
		else if (data["map"] != null)
		{
			sid = int.Parse(data["map"][0].ToString());
			var sprite = SpriteManager.instance.GetSprite(sid.ToString());

			if (sprite == null)
			{
				// When no sprite is registered for a map sid, the sprite is taken from a scene
				// object named after the sid with the "(Clone)" suffix, if such an object exists.
				var newBuildingPrefab = GameObject.Find(sid + "(Clone)");
				if (newBuildingPrefab != null)
					sprite = newBuildingPrefab.GetComponentInChildren<SpriteRenderer>().sprite;
			}

			this.sprite.sprite2D = sprite;
		}

		// One reward cell is added under the grid for each key of "bonus", showing that sid's icon
		// and its count as text.
		foreach (var itemB in data["bonus"].Keys)
		{
			var item = rewardItem;
			item = NGUITools.AddChild(rewardGrid, item);
			item.GetComponent<UI2DSprite>().sprite2D = SpriteManager.instance.GetSprite(itemB);
			item.GetComponentInChildren<UILabel>().text = data["bonus"][itemB].ToString();
			item.GetComponent<ClickTipOnCollider>().Initialization(this.gameObject, int.Parse(itemB), false, false);
		}

		if (data.Keys.Contains("map"))
		{
			if (data["map"] != null)
			{
				// With a non-null "map" entry, the tween list is the whole "map" array. When "map"
				// is null it uses the "target" array, and without a "map" key it holds only the
				// first target sid.
				tweenUnitSid = LitJson.JsonMapper.ToObject<List<int>>(data["map"].ToJson());
				if (tweenUnitSid.Count > 0)
					return;

				for (int i = 0; i < data["map"].Count; i++)
					tweenUnitSid.Add(int.Parse(data["map"][i].ToString()));
			}
			else if (data["target"] != null)
				tweenUnitSid = LitJson.JsonMapper.ToObject<List<int>>(data["target"].ToJson());
		}
		else
		{
			if (data["target"] != null)
				tweenUnitSid = new List<int> { int.Parse(data["target"][0].ToString()) };
		}
	}

	/// <summary>
	/// Window.OnCloseWindow handler that opens item help for the first target sid and then removes
	/// itself, so it runs once per subscription.
	/// </summary>
	public void CloseSimpleWindow(Window wnd, bool CascadeClose)
	{
		Helper.ItemDoubleHelp(int.Parse(data["target"][0].ToString()).ToString());
		Window.OnCloseWindow -= CloseSimpleWindow;
	}

	public void Help()
	{
		SoundManager.Instance.PlaySingle("Click");

		DebugLogger.Log(this, "Event: " + GetEvent(), LogColor.lightBlue1);
		DebugLogger.Log(this, "Controller: " + GetController(), LogColor.lightBlue1);
		DebugLogger.Log(this, "Find: " + find, LogColor.lightBlue1);

		// HelpSwitcher receives this row as context, so it can read the JSON, sid and tween list
		// through the getters below.
		SearchUnitModule.Instance.HelpSwitcher(this, GetEvent(), find, GetController());
		WindowManager.instance.GetWindow<DailyQuestWindow>().CloseWindow(false);
	}

	private void OnPress(bool isDown)
	{
		if (!isDown)
			return;
		ToolTipManager.instance.showTime = 60f;

		// Coin, gem and energy tooltips are shown with the last flag false; every other sid passes
		// true.
		if (sid == Sid.Coin || sid == Sid.Gem || sid == Sid.Energy)
			ToolTipManager.instance.ShowToolTipBySidAuto(transform.gameObject, gameObject, sid.ToString(), Vector2.one, new Vector2(-155f, 50f), false);
		else
			ToolTipManager.instance.ShowToolTipBySidAuto(transform.gameObject, gameObject, sid.ToString(), Vector2.one, new Vector2(-155f, 50f), true);
	}

	public void OnSellClick()
	{
		int need = int.Parse(data["need"].ToString());
		int sid = int.Parse(data["target"][0].ToString());

		// If Take fails, nothing is reported and the row keeps its current state.
		var result = Stock.instance.Take(sid, need, null);
		if (!result)
			return;

		// The handover is reported as a stock gift so that quest progress updates, and the new
		// progress is then read back into the label.
		QuestManager.instance.CheckAction("stock", "gift", sid.ToString(), need);
		sellItemsButton.GetComponent<UIButton>().isEnabled = false;
		itemNeedHave.text = DailyQuestManager.instance.GetQuestProgress(qId) + "/" + data["need"];
		NGUITools.SetActive(complete, true);
		NGUITools.SetActive(reward, false);
	}

	private string GetEvent()
	{
		// Returns an empty string when the quest has no "event" key; GetController below works the
		// same way for "controller".
		var _event = string.Empty;
		if (data.Keys.Contains("event"))
			_event = data["event"].ToString();
		return _event;
	}

	private string GetController()
	{
		var controller = string.Empty;
		if (data.Keys.Contains("controller"))
			controller = data["controller"].ToString();
		return controller;
	}

	public JsonData GetJsonData()
	{
		return data;
	}

	public int GetSid()
	{
		return sid;
	}

	public int GetQuestId()
	{
		// Returns the manager's current Stage, not this row's quest id; GetMissionId parses qId
		// instead.
		return DailyQuestManager.instance.Stage;
	}

	public List<int> GetTweenUnitSid()
	{
		return tweenUnitSid;
	}

	public int GetMissionId()
	{
		return int.Parse(qId);
	}

	public int GetHave()
	{
		return _have;
	}

	/// <summary>
	/// Does nothing for daily rows.
	/// </summary>
	public void ShowItemTip() { }
}
