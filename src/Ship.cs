/*
 * Backpack unit whose level sets the stock's backpack limit. The limit is 25 plus the "c" value of
 * each devel.req entry up to the current level. StartWork turns an upgrade timestamp into seconds
 * left, and the Check coroutine counts them down once per second before raising the level.
 */
using UnityEngine;
using System.Collections;
using LitJson;

public class Ship : Unit
{
	int constructTime = 0;
	int finishTime;

	bool helpFromQuest = false;

	public override void Start()
	{
		base.Start();

		replace.unitIsland = transform.parent.GetComponentInParent<Replace>().unitIsland;
		helpFromQuest = false;

		replace.oldSortingLayerName = GetComponent<SpriteRenderer>().sortingLayerName;
		unitLevel = SceneGameData.instance.backPackLevel;
		type = GameData.instance.jsonData["storage"][sid]["type"].ToString().ToLower();

		RefreshCapacity();
	}

	public override void OnHelp(object param)
	{
		base.OnHelp(param);
		helpFromQuest = true;
		Clicked();
	}

	public override void Clicked()
	{
		if (WorldManager.instance.worldState == WorldState.FRIEND_WORLD)
			return;
		MainCameraController.instance.EnableDisableCamera(true);
	}

	protected override void RefreshTime()
	{
		int time = UnixTime.instance.GetNowTime();
		// Seconds left until the upgrade timestamp; this is negative once it has passed.
		constructTime = upgrade - time;
	}

	public override void StartWork(int upgrade, int crafted, string fId)
	{
		base.StartWork(upgrade, crafted, fId);
		int time = UnixTime.instance.GetNowTime();

		int diff = 0;
		finishTime = upgrade;
		diff = upgrade - time;
		// An upgrade timestamp already in the past gives no wait, so clicks stay enabled.
		if (diff <= 0)
		{
			diff = 0;
			upgrade = 0;
		}
		else
		{
			cantClick = true;
			TopPanelBridge.UIPanel.Refresh();
		}
		constructTime = diff;

		StartCoroutine("Check");
	}

	IEnumerator Check()
	{
		// Exits without upgrading only when no time is left and the upgrade field is zero;
		// otherwise it counts down and then calls Upgrade.
		if ((constructTime <= 0) && (upgrade == 0)) 
			yield break;

		while (constructTime > 0)
		{
			yield return new WaitForSeconds(1);
			constructTime--;
		}
		Upgrade();
	}

	protected override void Upgrade()
	{
		TopPanelBridge.UIPanel.Refresh();

		unitLevel++;
		formulaId[0] = "0";
		upgrade = 0;
		crafted = 0;
		RefreshCapacity();
	}

	void RefreshCapacity()
	{
		// Recomputed from the base each time, so repeated calls do not add up. Example: level 2
		// with c values 5 and 10 gives 25+5+10 = 40. devel.req needs at least unitLevel entries.
		Stock.instance.backPackLimit = 25;
		JsonData jsonLevel = GameData.instance.jsonData["storage"][sid]["devel"]["req"];

		for (int i = 0; i < unitLevel; i++)
		{
			Stock.instance.backPackLimit += int.Parse(jsonLevel[i]["c"].ToString());
		}
		SceneGameData.instance.backPackLevel = unitLevel;
	}
}
