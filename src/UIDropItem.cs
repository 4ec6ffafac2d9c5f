/*
 * Drop icon. Initialize sets the sprite by sid and a count label that stays empty for a count of
 * one. When the basic animation ends, the move and fade tweens start, and the object destroys
 * itself once OnTweenEnd is called.
 */
using System;
using UnityEngine;

public class UIDropItem : MonoBehaviour, IUIDropItem
{
	[SerializeField]
	private TweenAlpha tweenAlpha;
	[SerializeField]
	private TweenPosition tweenPosition;

	[SerializeField]
	private UI2DSprite itemSprite;
	[SerializeField]
	private UILabel countLabel;

	public void Initialize(int sid, int count)
	{
		countLabel.text = count > 1 ? "x" + count : string.Empty;
		itemSprite.sprite2D = SpriteManager.instance.GetSprite(sid.ToString());
	}

	public void OnBasicAnimationFinish()
	{
		tweenPosition.PlayForward();
		tweenAlpha.PlayForward();
	}

	public void OnTweenEnd()
	{
		UnityEngine.Object.Destroy(gameObject);
	}
}
