/*
 * Shows what it takes to clear one road obstacle and lets the travel go on once it is paid.
 * OpenWindow copies that obstacle's material needs into need, then Initialization builds one row
 * per material with the needed and stocked counts. Initialization runs again on every
 * Stock.OnStockUpdate while the window is open, so the rows and the clear button follow the stock.
 * The subscription made in OpenWindow is removed in CloseWindow.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An obstacle on Martin and Jane's road: the materials needed to clear it
/// (storage["3288"].roadSections[RoadSection].obstacleList[ObstacleNum].items), each with a find
/// button reported through OnFindClick, and the button that pays them and lets the travel go on.
/// </summary>
public class TravelingObstacleWindow : Window
{
	private const string PortalSid = "3288";

	/// <summary>
	/// Starts as a no-op, so a row click with no outside listener does nothing instead of throwing.
	/// </summary>
	public static Action<int> OnFindClick = sid => { };

	[SerializeField] private GameObject obstacleItem;
	[SerializeField] private UILabel titleLabel;
	[SerializeField] private UIButton clearButton;
	[SerializeField] private Collider clearButtonCollider;

	/// <summary>
	/// Material sid to the count needed; for example, items {"101": "3"} gives need[101] = 3.
	/// </summary>
	private Dictionary<int, int> need;

	public override void OpenWindow(int id, Hashtable contentParams = null)
	{
		base.OpenWindow(id, null);
		var storage = GameData.instance.jsonData["storage"];
		// contentParams must hold RoadSection and ObstacleNum; the base window is given null
		// instead of them.
		var obstacle = storage[PortalSid]["roadSections"][contentParams["RoadSection"].ToString()]["obstacleList"][contentParams["ObstacleNum"].ToString()];
		titleLabel.text = storage[PortalSid]["title"].ToString();

		need = new Dictionary<int, int>();
		foreach (string sid in obstacle["items"].Keys)
		{
			need.Add(int.Parse(sid), int.Parse(obstacle["items"][sid].ToString()));
		}

		Initialization();
		Stock.OnStockUpdate += Initialization;
		iTween.ScaleFrom(gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.5f));
	}

	protected override void Initialization()
	{
		// Old rows are removed first, so a rebuild after a stock update does not add a second set.
		ClearObjects();
		var storage = GameData.instance.jsonData["storage"];
		foreach (var pair in need)
		{
			var go = NGUITools.AddChild(grid, obstacleItem);
			objectsToClear.Add(go);
			var item = go.GetComponent<TravelingObstacleItem>();
			item.Initialization(new TravelingObstacleItemData
			{
				Sid = pair.Key,
				Title = storage[pair.Key.ToString()]["title"].ToString(),
				Sprite = SpriteManager.instance.GetSprite(pair.Key.ToString()),
				NeedMatCount = pair.Value,
				HaveMatCount = Stock.instance.GetMaterialCount(pair.Key)
			});
			// The static OnFindClick is read at click time, so a listener assigned after the rows
			// were built still gets the click.
			item.OnFindClick = sid => OnFindClick(sid);
		}
		grid.GetComponent<UIGrid>().Reposition();

		bool enough = Stock.instance.CheckMaterial(need);
		// The collider is switched off together with the look, so a greyed button also takes no
		// clicks.
		clearButtonCollider.enabled = enough;
		clearButton.SetState(enough ? UIButtonColor.State.Normal : UIButtonColor.State.Disabled, true);
	}

	public void ClearButtonClick()
	{
		SoundManager.Instance.PlaySingle("Click");
		var statData = new StatData
		{
			StatType = StatisticType.objects,
			Controller = "travel",
			Action = "pass",
			Sid = PortalSid
		};
		// If TakeAll fails, the window stays open and the travel is not continued.
		if (!Stock.instance.TakeAll(need, statData))
		{
			return;
		}
		TravelingManager.Instance.ContinueTraveling();
		CloseWindow();
	}

	public override void CloseWindow(bool CascadeClose = false)
	{
		// Unsubscribes before closing, so a later stock change does not rebuild the rows of a
		// closed window.
		Stock.OnStockUpdate -= Initialization;
		base.CloseWindow(CascadeClose);
		ClearObjects();
	}
}
