/*
 * Builds one BarterItem per current offer from BarterManager's data and counts down to the offers'
 * finish time. The count is kept locally and decremented on each Timer tick. When it runs out, or
 * when the player pays gems to skip, the offers are regenerated and the list is rebuilt. The tick
 * subscription lasts from OpenWindow to CloseWindow.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// The barter offers of BarterManager, one BarterItem each, with the time left until they are
/// replaced by new ones; the wait can be skipped for gems.
/// </summary>
public class BarterWindow : Window
{
	[SerializeField] private GameObject barterItem;
	[SerializeField] private UILabel titleLabel;
	[SerializeField] private UILabel timerLabel;
	[SerializeField] private UILabel skipPriceLabel;

	private int leftTime;

	public override void OpenWindow(int id, Hashtable contentParams)
	{
		base.OpenWindow(id, null);
		titleLabel.text = GameData.instance.jsonData["storage"][Sid.Barter.ToString()]["title"].ToString();
		skipPriceLabel.text = BarterManager.instance.skipGemsPrice.ToString();
		Initialization();
		// This subscription is removed in CloseWindow; without that, a closed window would keep
		// ticking and rebuilding.
		Timer.OnTick += Tick;
		iTween.ScaleFrom(gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.5f));
	}

	protected override void Initialization()
	{
		ClearObjects();
		var data = BarterManager.instance.BarterData;
		// Expired offers are replaced before any row is built, so an old set is never shown.
		if (data.finishTime <= UnixTime.instance.GetNowTime())
		{
			BarterManager.instance.CreateNewItems();
			data = BarterManager.instance.BarterData;
		}

		foreach (var item in data.selectedItemsStates)
		{
			var go = NGUITools.AddChild(grid, barterItem);
			objectsToClear.Add(go);
			// Each row gets the shared isQuestCompleted flag along with its own sid and state.
			go.GetComponent<BarterItem>().Initialization(item.Key, item.Value, data.isQuestCompleted);
		}
		grid.GetComponent<UIGrid>().Reposition();

		RefreshTime();
	}

	/// <summary>
	/// The quest offers are all sold: the regular offers take their place at once.
	/// </summary>
	public void RefreshItemsOnQuestComplete()
	{
		BarterManager.instance.CreateNewItems();
		// A hidden window only gets new data; its rows are rebuilt the next time Initialization
		// runs.
		if (gameObject.activeInHierarchy)
		{
			Initialization();
		}
	}

	public override void RefreshTime()
	{
		// leftTime can be negative once finishTime has passed; the label shows 0 in that case.
		leftTime = BarterManager.instance.BarterData.finishTime - UnixTime.instance.GetNowTime();
		timerLabel.text = TimeConverter.timeToString(Mathf.Max(leftTime, 0));
	}

	private void Tick()
	{
		leftTime--;
		if (leftTime <= 0)
		{
			// The local count can reach 0 before the clock does. Initialization then rebuilds
			// without new offers, and RefreshTime resets leftTime from the clock.
			Initialization();
			return;
		}
		timerLabel.text = TimeConverter.timeToString(leftTime);
	}

	public void SkipClick()
	{
		SoundManager.Instance.PlaySingle("Click");
		WindowManager.instance.helper.OpenConfirmWindow(ConfirmedSkip, Sid.Gem, BarterManager.instance.skipGemsPrice);
	}

	private void ConfirmedSkip()
	{
		var statData = new StatData
		{
			StatType = StatisticType.objects,
			Controller = "barter",
			Action = "skip",
			Sid = Sid.Barter.ToString()
		};
		// If the gems can't be taken, nothing changes and the offers stay.
		if (!Stock.instance.Take(Sid.Gem, BarterManager.instance.skipGemsPrice, statData))
		{
			return;
		}
		BarterManager.instance.CreateNewItems();
		Initialization();
	}

	public override void CloseWindow(bool CascadeClose = false)
	{
		base.CloseWindow(CascadeClose);
		Timer.OnTick -= Tick;
		ClearObjects();
	}
}
