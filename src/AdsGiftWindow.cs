/*
 * Shows the items a watched video has given, as a grid of sid and count rows read from the
 * "rewardToGive" entry. The OK button spawns drop items for the same dictionary from the grid's
 * position and closes the window. Rows are cleared both on open and on close, so reopening never
 * stacks old rows.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The reward of a watched video (rewardToGive, already in stock); taking it drops the items to
/// their counters.
/// </summary>
public class AdsGiftWindow : Window
{
	[SerializeField] private GameObject rewardItem;
	[SerializeField] private UILabel titleLabel;
	[SerializeField] private UILabel okButtonLabel;

	private Dictionary<int, int> rewards;

	public override void OpenWindow(int id, Hashtable contentParams = null)
	{
		// The base gets null; the reward dictionary is read from contentParams here.
		base.OpenWindow(id, null);
		titleLabel.text = Lang.localeDictionary["flash:1393579648825"];
		okButtonLabel.text = Lang.localeDictionary["flash:1393579618588"];

		ClearObjects();
		// contentParams must hold a Dictionary<int, int> of sid to count under "rewardToGive"; a
		// null or missing value fails here.
		rewards = (Dictionary<int, int>)contentParams["rewardToGive"];
		foreach (var reward in rewards)
		{
			var go = NGUITools.AddChild(grid, rewardItem);
			objectsToClear.Add(go);
			var item = go.GetComponent<CongratulationWindowItem>();
			item.sid = reward.Key;
			item.sprite.sprite2D = SpriteManager.instance.GetSprite(reward.Key.ToString());
			item.titleLabel.text = GameData.instance.jsonData["storage"][reward.Key.ToString()]["title"].ToString();
			item.SetCount(reward.Value);
		}
		grid.GetComponent<UIGrid>().Reposition();
		iTween.ScaleFrom(gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.5f));
	}

	public void OkButtonClick()
	{
		SoundManager.Instance.PlaySingle("Click");
		// The whole reward dictionary goes to the spawner, so each sid gets its own drops matching
		// the shown counts.
		UITreasure.CreateSpawner(grid.transform.position).GenerateTreasure<UIDropItem>(rewards);
		CloseWindow();
	}

	public override void CloseWindow(bool CascadeClose = false)
	{
		base.CloseWindow(CascadeClose);
		ClearObjects();
	}
}
