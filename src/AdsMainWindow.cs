/*
 * Lists the reward a rewarded video will give, as rows built from the "rewardSidAndCount"
 * dictionary of sid to count. The watch button closes the window and then asks UnityAdsManager to
 * show the video. The rows are cleared on open and on close.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Offers a rewarded video: the reward it will give (rewardSidAndCount) and the button that plays
/// it; UnityAdsManager grants the reward when the video finishes.
/// </summary>
public class AdsMainWindow : Window
{
	[SerializeField] private GameObject rewardItem;
	[SerializeField] private UILabel titleLabel;
	[SerializeField] private UILabel watchButtonLabel;

	public override void OpenWindow(int id, Hashtable contentParams = null)
	{
		base.OpenWindow(id, null);
		titleLabel.text = Lang.localeDictionary["flash:1507283886866"];
		watchButtonLabel.text = Lang.localeDictionary["flash:1393579618588"];

		ClearObjects();
		// contentParams must carry a Dictionary<int, int> under "rewardSidAndCount"; each entry
		// becomes one row with its storage title and count.
		var rewards = (Dictionary<int, int>)contentParams["rewardSidAndCount"];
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

	public void WatchButtonClick()
	{
		SoundManager.Instance.PlaySingle("Click");
		// The window closes before the video starts, and its rows are cleared at that point.
		CloseWindow();
		UnityAdsManager.Instance.ShowAds();
	}

	public override void CloseWindow(bool CascadeClose = false)
	{
		base.CloseWindow(CascadeClose);
		ClearObjects();
	}
}
