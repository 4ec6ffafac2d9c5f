/*
 * Shows a choice between the game's current local state and each save held in the sync data passed
 * in as "data", then applies the one picked. OpenWindow builds one SyncItem row per save, sizes
 * the backdrop and turns scrolling on only when more than three rows exist, and then repositions
 * the grid a frame later. UpdateScrollArrows hides or shows the arrows from the scroll value. Sync
 * reads choosedItemId and either keeps the current state or loads the chosen save. Every row is
 * put in objectsToClear, so CloseWindow removes it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using SaveManagerNamespace;
using UnityEngine;


public class GameSyncWindow : Window 
{
	public UILabel titleLabel;
	public UILabel okButton;
	public GameObject syncItem;
	public UISprite backSprite;
	public string choosedItemId;

	public GameObject leftArrow;
	public GameObject rightArrow;

	/// <summary>
	/// Row count from the last build; both the layout and the arrow logic branch on it.
	/// </summary>
	private int itemsCount = 0;
	private void Start()
	{
		titleLabel.text = Lang.localeDictionary["flash:1382952379797"];
		okButton.text = Lang.localeDictionary["flash:1382952380298"];
	}

	private void Initialization(JsonData syncData)
	{
		itemsCount = 0;
		var currentUserLevel = User.instance.userLevel;

		//current version
		var currentBuildCoins = Stock.instance.GetMaterialCount(Sid.Gem);
		var currentBuildCry = Stock.instance.GetMaterialCount(Sid.Coin);
		var currentBuildTimeAccelerate = Stock.instance.GetMaterialCount(Sid.Exp);
		
		// The first row always stands for the local state, with id "current" and name "1".
		GameObject currentItem = NGUITools.AddChild(grid, syncItem);
		
		var d = Lang.localeDictionary["flash:1482919009899"];
		currentItem.GetComponent<SyncItem>().Initialization(currentUserLevel, currentBuildTimeAccelerate,
			currentBuildCoins, currentBuildCry, d, 0, "current", true);
		currentItem.name = "1";
		objectsToClear.Add(currentItem);
		itemsCount++;
		int i = 2;
		foreach (var key in syncData.Keys)
		{
			// Keys containing "backup" get no row.
			if (key.Contains("backup"))
				continue;
			var item = syncData[key];
			int lvl = int.Parse(item["level"].ToString());
			int timeAccelerate = 0;
			int coins = int.Parse(item[Sid.Gem.ToString()].ToString());
			int cry = int.Parse(item[Sid.Coin.ToString()].ToString());
			string saveName = item.Keys.Contains("aka") ? item["aka"].ToString() : "user";
			int lastPlayday = int.Parse(item["lastvisit"].ToString());

			string version = "0.0.0";
			if (item.Keys.Contains("appVersion"))
				version = item["appVersion"].ToString();

			// A save with no appVersion is checked as "0.0.0".
			bool canSync = LoadManager.CheckVersion(version);

			GameObject t = NGUITools.AddChild(grid, syncItem);
			// Saves that fail the version check get names 100 higher, so they come after every
			// syncable one, e.g. the third row becomes "103" instead of "3".
			t.name = canSync ? i.ToString() : (i + 100).ToString();
			i++;
			t.GetComponent<SyncItem>().Initialization(lvl, timeAccelerate, coins, cry, saveName, lastPlayday, key,
				canSync);
			objectsToClear.Add(t);
			itemsCount++;
		}

		// With fewer than three rows the backdrop is 604 wide; from three rows on it is 845, and
		// only above three does the scroll view move.
		if (itemsCount < 3)
		{
			grid.GetComponentInParent<UIScrollView>().enabled = false;
			backSprite.SetDimensions(604, 467);
		}
		else if (itemsCount == 3)
		{
			grid.GetComponentInParent<UIScrollView>().enabled = false;
			backSprite.SetDimensions(845, 467);
		}
		else
		{
			grid.GetComponentInParent<UIScrollView>().enabled = true;
			backSprite.SetDimensions(845, 467);
		}

		if (itemsCount <= 3)
		{
			NGUITools.SetActive(leftArrow, false);
			NGUITools.SetActive(rightArrow, false);
		}
		else
		{
			NGUITools.SetActive(rightArrow, true);
		}

		grid.GetComponentInParent<UIScrollView>().GetComponent<UIProgressBar>().value = 0;
		UpdateScrollArrows(0);
		// Deferred so the grid repositions after this frame's new children exist.
		StartCoroutine(ScrollReposition());
	}

	IEnumerator ScrollReposition()
	{
		yield return new WaitForEndOfFrame();
		grid.GetComponent<UIGrid>().Reposition();
		grid.GetComponent<UIGrid>().repositionNow = true;
		if (grid.GetComponentInParent<UIScrollView>().enabled)
		{
			grid.GetComponentInParent<UIScrollView>().ResetPosition();
		}
	}

	public void UpdateScrollArrows(float value)
	{
		// With three or fewer rows both arrows were already hidden during build, so nothing
		// changes.
		if (itemsCount <= 3)
		{
			return;
		}

		float size = (float) itemsCount + 3;
		if (itemsCount <= 3)
		{
			return;
		}

		// For 5 rows size is 8, so the left arrow hides below 0.135, the right hides above 0.845
		// and both show in between.
		if (value < 1f / size + 0.01f)
		{
			NGUITools.SetActive(leftArrow, false);
		}
		else if (value > 1f / size * (size - 1f) - 0.03f)
		{
			NGUITools.SetActive(rightArrow, false);
		}
		else if (itemsCount > 3)
		{
			NGUITools.SetActive(leftArrow, true);
			NGUITools.SetActive(rightArrow, true);
		}
	}

	public void Sync()
	{
		// An empty id also means that no other row was picked, so it keeps the current state.
		if (string.IsNullOrEmpty(choosedItemId) || choosedItemId == "current")
		{
			SyncManager.instance.ChooseCurrentVersion();
		}
		else
		{
			Hashtable sendData = new Hashtable()
			{
				{"simpleLoading", "Simple Loading"},
			};
			// A loading window is queued above the others before the chosen save id is loaded.
			WindowManager.instance.AddWindowToQueue<TravelLoadWindow>(WindowPriority.OverOtherWindows, sendData);
			SyncManager.instance.LoadAnotherSave(choosedItemId);
		}

		CloseWindow();
	}

	public GameObject GetGrid()
	{
		return grid;
	}

	public void CloseWindowXButtom()
	{
		SoundManager.Instance.PlaySingle("Click");
		// Closing with the X keeps the local state, flags that a sync is still needed and starts
		// pushing user data to the server.
		PrefsManager.SetObj(PrefsTypes.NeedSyncSave, 1);
		SocialNetworking.instance.StartPushUserDataToServer();
		CloseWindow();
	}

	public override void OpenWindow(int id, Hashtable contentParams)
	{
		base.OpenWindow(id);
		// Without a "data" entry no rows are built.
		if (contentParams.ContainsKey("data"))
			Initialization(contentParams["data"] as JsonData);
		iTween.ScaleFrom(gameObject , iTween.Hash("scale", Vector3.zero, "time", 0.5f));
	}

	public override void CloseWindow(bool CascadeClose = false)
	{
		base.CloseWindow(CascadeClose);
		// Restores full scale in case the window closes while the opening scale tween is still
		// running.
		if (transform.localScale.x < 1)
		{
			transform.localScale = Vector3.one;
		}

		ClearObjects();
	}
}
