/*
 * Shows one reward with its count, optionally with the number of guest actions needed and a done
 * mark. Both overloads wire click tooltips and set the reward label and sprite. The short overload
 * hides the actions count and leaves the mark as it is.
 */
using UnityEngine;

public class GuestActionRewardItem : MonoBehaviour
{
	[SerializeField]
	private UISprite actionsSprite;
	[SerializeField]
	private UI2DSprite rewardSprite;
	[SerializeField]
	private GameObject mark;
	[SerializeField]
	private UILabel actionsCountLabel;
	[SerializeField]
	private UILabel rewardCountLabel;

	public void Initialization(int rewardSid, int rewardCount, int actionsCount, bool hasMade = false)
	{
		actionsCountLabel.text = actionsCount.ToString();
		// The actions icon's tooltip uses the fixed sid 249, and the reward icon's tooltip uses
		// rewardSid.
		actionsSprite.gameObject.GetComponent<ClickTipOnCollider>().Initialization(base.gameObject, 249, false);
		rewardSprite.gameObject.GetComponent<ClickTipOnCollider>().Initialization(base.gameObject, rewardSid, false);
		SetRewardLable(rewardCount);
		SetRewardSprite(rewardSid);
		if (hasMade)
		{
			NGUITools.SetActive(mark, true);
		}
		else
		{
			NGUITools.SetActive(mark, false);
		}
	}

	public void Initialization(int rewardSid, int rewardCount)
	{
		NGUITools.SetActive(actionsCountLabel.gameObject, false);
		rewardSprite.gameObject.GetComponent<ClickTipOnCollider>().Initialization(base.gameObject, rewardSid, false);
		SetRewardLable(rewardCount);
		SetRewardSprite(rewardSid);
	}

	private void SetRewardLable(int rewardCount)
	{
		// Example: 3 becomes "x3".
		rewardCountLabel.text = "x" + rewardCount;
	}

	private void SetRewardSprite(int rewardSid)
	{
		rewardSprite.sprite2D = SpriteManager.instance.GetSprite(rewardSid.ToString());
	}
}
