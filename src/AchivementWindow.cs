/*
 * Shows achievement progress. It adds one grid item for each achievement whose id appears under
 * the "ach" key of the game data, and shows a total of stages reached against three stages per
 * achievement. Opening builds the items, then the grid is re-sorted at the end of the frame, and
 * closing destroys them. The custom grid sort puts items with a reward to collect first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AchivementWindow : Window
{
	public GameObject achivementItem;
	public Collider[] closeColliders;
	public UILabel titleLabel;
	public UILabel descriptionLabel;
	public UILabel achivedLabel;
	public UILabel countLabel;
	LitJson.JsonData data;
	public TweenPosition tween;

	bool isInitialized = false;

	/// <summary>
	/// Keyed by achievement id. Add throws on a duplicate key, so CloseWindow clears this before
	/// the items can be built again.
	/// </summary>
	readonly Dictionary<int, AchivementItem> achivementsItems = new Dictionary<int, AchivementItem>();

	protected override void Initialization()
	{
		titleLabel.text = Lang.localeDictionary["flash:1396961879671"];
		descriptionLabel.text = Lang.localeDictionary["flash:1393518655260"];
		achivedLabel.text = Lang.localeDictionary["flash:1393579829632"];

		UpdateWindow();
		UIGrid grid = this.grid.GetComponent<UIGrid>();
		if (grid != null)
		{
			grid.sorting = UIGrid.Sorting.Custom;
			grid.onCustomSort = achiveSort;
		}
	}

	/// <summary>
	/// Items with isGetReward set sort before those without. Pairs that match, or that lack an
	/// AchivementItem, compare as 0.
	/// </summary>
	private int achiveSort(Transform item1, Transform item2)
	{
		int order = 0;
		AchivementItem achivementItem1 = item1.GetComponent<AchivementItem>();
		AchivementItem achivementItem2 = item2.GetComponent<AchivementItem>();
		if ((achivementItem1 != null) && (achivementItem2 != null))
		{
			if (achivementItem1.isGetReward == achivementItem2.isGetReward)
			{
				order = 0;
			}
			else if (achivementItem1.isGetReward)
			{
				order = -1;
			}
			else if (achivementItem2.isGetReward)
			{
				order = 1;
			}
		}
		return order;
	}

	/// <summary>
	/// For each achievement listed under "ach", this creates an item and adds its stage to the
	/// count. With 10 achievements and stages summing to 7, the label reads "7/30".
	/// </summary>
	void UpdateWindow()
	{
		int completedAchievementsCount = 0;
		Dictionary<int, AchivementItemData> achievements = AchivementManager.instance.achivements;
		foreach (KeyValuePair<int, AchivementItemData> item in achievements)
		{
			if (GameData.instance.jsonData["ach"].Keys.Contains(item.Key.ToString()))
			{
				GameObject go = NGUITools.AddChild(grid, achivementItem);
				AchivementItem ai = go.GetComponent<AchivementItem>();
				ai.Initialization(item.Key, item.Value);
				objectsToClear.Add(go);
				achivementsItems.Add(item.Key, ai);
				completedAchievementsCount = completedAchievementsCount + item.Value.stage;
			}
		}
		countLabel.text = completedAchievementsCount + "/" + (achievements.Count * 3);
	}

	/// <summary>
	/// Gives the same count as UpdateWindow but leaves the existing items untouched.
	/// </summary>
	public void UpdateAchivementsLabel()
	{
		int completedAchievementsCount = 0;
		Dictionary<int, AchivementItemData> achievements = AchivementManager.instance.achivements;
		foreach (KeyValuePair<int, AchivementItemData> item in achievements)
		{
			if (GameData.instance.jsonData["ach"].Keys.Contains(item.Key.ToString()))
			{
				completedAchievementsCount = completedAchievementsCount + item.Value.stage;
			}
		}
		countLabel.text = completedAchievementsCount + "/" + (achievements.Count * 3);
	}

	public void EnableCloseColliders()
	{
		foreach (Collider item in closeColliders)
		{
			item.enabled = true;
		}
	}

	public override void OpenWindow(int id, Hashtable contentParams = null)
	{
		if (isInitialized)
		{
			UpdateWindow();
		}
		else
		{
			Initialization();
		}
		SoundManager.Instance.PlaySingle("Click");
		base.OpenWindow(id, null);

		tween.ResetToBeginning();
		tween.PlayForward();

		// Waits until the end of the frame so the children added this frame are in place when the
		// grid repositions.
		StartCoroutine(SortGrid());

		AchivementManager.instance.CheckAchivementComplete();
	}

	IEnumerator SortGrid()
	{
		yield return new WaitForEndOfFrame();
		grid.GetComponent<UIGrid>().Reposition();
	}

	public override void CloseWindow(bool CascadeClose = false)
	{
		// These colliders stay off until EnableCloseColliders turns them back on.
		foreach (Collider item in closeColliders)
		{
			item.enabled = false;
		}
		ClearObjects();
		achivementsItems.Clear();
		base.CloseWindow(CascadeClose);
	}

	public void OpenTotemWindow()
	{
		WindowManager.instance.AddWindowToQueue<TotemWindow>(WindowPriority.Normal, null);
	}
}
