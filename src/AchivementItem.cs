/*
 * Builds one achievement row from the "ach" config in GameData and the player's progress data, and
 * lets the player take a finished stage. Initialization sets the title and then calls Refresh,
 * which derives the stars, the progress text and bar, and the button from the current stage.
 * GetRewardClick raises the stage and refreshes the row. It then has AchivementManager check
 * completion and the parent AchivementWindow update its label and reposition its grid.
 */
using UnityEngine;

/// <summary>
/// One achievement row of AchivementWindow: its title, progress towards the next stage, a star per
/// stage taken, and the button that takes a stage whose need is met (isGetReward).
/// </summary>
public class AchivementItem : MonoBehaviour
{
	[SerializeField] private UILabel titleLabel;
	[SerializeField] private UILabel progressLabel;
	[SerializeField] private UISprite progressBar;
	[SerializeField] private GameObject[] stars;
	[SerializeField] private GameObject getRewardButton;

	public bool isGetReward { get; private set; }

	private int achId;
	private AchivementItemData data;

	public void Initialization(int id, AchivementItemData itemData)
	{
		achId = id;
		data = itemData;
		titleLabel.text = GameData.instance.jsonData["ach"][achId.ToString()]["title"].ToString();
		Refresh();
	}

	private void Refresh()
	{
		var missions = GameData.instance.jsonData["ach"][achId.ToString()]["missions"];
		for (int i = 0; i < stars.Length; i++)
		{
			// A star shows for each stage already taken; stage 2 lights stars 0 and 1.
			NGUITools.SetActive(stars[i], i < data.stage);
		}

		// Every stage is taken, so there is no need left to compare: the raw count shows with a
		// full bar and no button.
		if (data.stage >= missions.Count)
		{
			isGetReward = false;
			progressLabel.text = data.count.ToString();
			progressBar.fillAmount = 1f;
		}
		else
		{
			// The need comes from the next stage. With count 7 and need 10 the row shows "7/10" at
			// bar 0.7 with no button; with count 12 it shows "10/10" at bar 1 with the button.
			int need = int.Parse(missions[data.stage]["need"].ToString());
			isGetReward = data.count >= need;
			progressLabel.text = Mathf.Min(data.count, need) + "/" + need;
			progressBar.fillAmount = Mathf.Clamp01((float)data.count / need);
		}

		NGUITools.SetActive(getRewardButton, isGetReward);
	}

	public void GetRewardClick()
	{
		if (!isGetReward)
		{
			return;
		}

		SoundManager.Instance.PlaySingle("Click");
		// The stage is raised before Refresh so the row moves on to the next stage's need.
		data.stage++;
		Refresh();
		AchivementManager.instance.CheckAchivementComplete();

		var window = GetComponentInParent<AchivementWindow>();
		window.UpdateAchivementsLabel();
		StartCoroutine(window.GridReposition());
	}
}
