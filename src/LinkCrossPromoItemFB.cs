/*
 * A Facebook-connect cross-promo entry. Initialize shows only the first reward and hides the check
 * mark, and the glow methods swap the backing and its scale tween. MakeComplete runs a two-second
 * sequence that removes the reward and pops the check mark in.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LinkCrossPromoItemFB : AbstractLinkCrossPromoItem
{
	[SerializeField]
	private UISprite backSprite;

	[SerializeField]
	private UILabel fbConnectLabel;

	[SerializeField]
	private UILabel missionDescriptionLabel;

	[SerializeField]
	private UI2DSprite rewardSprite;

	[SerializeField]
	private UILabel rewardCountLabel;

	[SerializeField]
	private UISprite checkMarkSprite;

	public override void MakeGlow()
	{
		backSprite.spriteName = "GoldBacking";
		// The gold backing with a running scale tween marks the active entry; StopGlow undoes
		// both.
		backSprite.GetComponent<TweenScale>().enabled = true;
	}

	public override void StopGlow()
	{
		backSprite.spriteName = "SimpleBacking";
		backSprite.GetComponent<TweenScale>().enabled = false;
	}

	public override void Initialize(LinkCrossPromoItemData data)
	{
		// The check mark starts at zero scale; ShowCompleteAnimation scales it up to one.
		checkMarkSprite.gameObject.transform.localScale = Vector3.zero;
		foreach (KeyValuePair<int, int> item in data.rewardNameAndCount)
		{
			rewardCountLabel.text = "x" + item.Value;
			rewardSprite.sprite2D = SpriteManager.instance.GetSprite(item.Key.ToString());
			SpriteManager.MakeSpritePerfect(rewardSprite, 90, 90);
			// Only the first reward in the dictionary's enumeration order is shown.
			break;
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
		iTween.ScaleTo(rewardSprite.gameObject, iTween.Hash("scale", Vector3.zero, "time", 1f));
		rewardCountLabel.text = string.Empty;
		yield return new WaitForSeconds(1f);
		iTween.ScaleTo(checkMarkSprite.gameObject, iTween.Hash("scale", Vector3.one, "easetype", iTween.EaseType.easeOutElastic, "time", 1f));
	}

	private void Translate()
	{
		fbConnectLabel.text = Lang.localeDictionary["flash:1480498379105"];
		missionDescriptionLabel.text = Lang.localeDictionary["quests:1154:missions:1:title"];
	}
}
