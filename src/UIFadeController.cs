/*
 * Each enable shows the sprite and replays the tween from its start; disabling the object, or
 * calling DisableManualy, turns both off.
 */
using UnityEngine;

public class UIFadeController : MonoBehaviour
{
	private void Awake()
	{
		this.tween.enabled = false;
		this.sprite.enabled = false;
	}

	private void OnEnable()
	{
		this.sprite.enabled = true;
		this.tween.ResetToBeginning();
		this.tween.PlayForward();
	}

	private void OnDisable()
	{
		this.DisableManualy();
	}

	public void DisableManualy()
	{
		this.tween.enabled = false;
		this.sprite.enabled = false;
	}

	public UITweener tween;

	public UISprite sprite;
}
