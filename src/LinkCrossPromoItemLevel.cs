/*
 * A level-task cross-promo entry. Initialize fills the task count and one reward slot per reward,
 * and the glow methods swap the backing and scale tween. MakeComplete clears every slot and then
 * pops in a check mark. The task count is also kept for the localized two-part description.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LinkCrossPromoItemLevel : AbstractLinkCrossPromoItem
{
	[SerializeField]
	private UILabel missionDescriptionFirstLabel;

	[SerializeField]
	private UILabel missionDescriptionSecondlabel;

	[SerializeField]
	private UISprite taskSprite;

	[SerializeField]
	private UILabel taskLabel;

	[SerializeField]
	private List<UIBasicSprite> rewardSprite;

	[SerializeField]
	private List<UILabel> rewardCountLabel;

	[SerializeField]
	private UISprite backSprite;

	[SerializeField]
	private UISprite checkMarkSprite;

	[SerializeField]
	private string rubyPreview;

	private string taskCount;

	public override void MakeGlow()
	{
		backSprite.spriteName = "GoldBacking";
		backSprite.GetComponent<TweenScale>().enabled = true;
	}

	public override void StopGlow()
	{
		backSprite.spriteName = "SimpleBacking";
		backSprite.GetComponent<TweenScale>().enabled = false;
	}

	public override void Initialize(LinkCrossPromoItemData data)
	{
		checkMarkSprite.gameObject.transform.localScale = Vector3.zero;
		taskCount = data.taskCount;
		taskLabel.text = taskCount;
		// If there are fewer sprite or label slots than rewards, only the task count is filled,
		// and the description labels are left unchanged.
		if (rewardSprite.Count < data.rewardNameAndCount.Count || rewardCountLabel.Count < data.rewardNameAndCount.Count)
		{
			return;
		}
		int index = 0;
		foreach (KeyValuePair<int, int> item in data.rewardNameAndCount)
		{
			UI2DSprite sprite = rewardSprite[index] as UI2DSprite;
			int key = item.Key;
			// Reward id 27 uses the shop sprite named by rubyPreview; every other id uses the
			// sprite of its own id.
			sprite.sprite2D = ((key != 27) ? SpriteManager.instance.GetSprite(key.ToString()) : SpriteManager.instance.GetShopSpriteByName(rubyPreview));
			SpriteManager.MakeSpritePerfect(rewardSprite[index], 90, 90);
			rewardCountLabel[index].text = "x" + item.Value;
			index++;
		}
		Translate();
	}

	public override void MakeComplete()
	{
		StartCoroutine(ShowCompleteAnimation());
	}

	private IEnumerator ShowCompleteAnimation()
	{
		yield return new WaitForSeconds(1f);
		for (int i = 0; i < rewardCountLabel.Count; i++)
		{
			iTween.ScaleTo(rewardSprite[i].gameObject, iTween.Hash("scale", Vector3.zero, "time", 1f));
			rewardCountLabel[i].text = string.Empty;
		}
		yield return new WaitForSeconds(1f);
		iTween.ScaleTo(checkMarkSprite.gameObject, iTween.Hash("scale", Vector3.one, "easetype", iTween.EaseType.easeOutElastic, "time", 1f));
	}

	private void Translate()
	{
		SetDoubleLabelLocale();
	}

	private void SetDoubleLabelLocale()
	{
		// The first word of the localized text goes to the first label, and the task count plus
		// the last word go to the second. For example, "a b c" with a count of 5 gives "a" and "5
		// c", dropping the middle words.
		string[] words = Lang.localeDictionary["flash:1489593183511"].Split(' ');
		missionDescriptionFirstLabel.text = words[0];
		missionDescriptionSecondlabel.text = taskCount + " " + words[words.Length - 1];
	}
}
