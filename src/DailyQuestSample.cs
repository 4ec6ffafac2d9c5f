/*
 * A daily quest marker over a unit. Clicks go to the owning Unit, and it plays a colour and
 * position animation when the quest completes.
 */
using UnityEngine;
using System.Collections;

public class DailyQuestSample : Cloud {

	private TweenPosition _tweenPosition;

	/// <summary>
	/// Makes the tween relative: "to" is treated as an offset and added to the current position.
	/// Calling this twice adds the offset twice.
	/// </summary>
	public void Initialization() {
		Particles.gameObject.SetActive(true);
		_tweenPosition = GetComponentInChildren<TweenPosition>();
        _tweenPosition.from = transform.localPosition;
        _tweenPosition.to += transform.localPosition;
    }

	/// <summary>
	/// Left empty so that pressing does nothing and only release acts.
	/// </summary>
	public override void MouseDown () {

	}
	public override void MouseUp () {
		if(MainCameraController.instance.replaceMode)
			return;
		base.MouseUp();
		// The Unit is looked up on the parent first, then among the parent's children.
		var thisParent = transform.parent.GetComponent<Unit>();
		if (!thisParent)
			thisParent = transform.parent.GetComponentInChildren<Unit>();
		
		
		RaycastThrow.Instance.pickedUnit = thisParent.gameObject;
		thisParent.Clicked();
	}

	/// <summary>
	/// Visibility changes only while the collider is enabled.
	/// </summary>
	public override void SetVisible (bool isVisible) {
		if (GetComponent<Collider>().enabled) {
			base.SetVisible(isVisible);
		}
	}

	public void PlayCompleteAnimation() {
		StartCoroutine(MissionCompleteAnimation());
	}

	/// <summary>
	/// Tints the particles, waits 1s, plays the rise, waits 2s, then restores the tint and snaps
	/// the tween back to its start.
	/// </summary>
	IEnumerator MissionCompleteAnimation() {
		Particles.startColor = new Color32(129, 255, 208, 255);
		yield return new WaitForSeconds(1f);
		_tweenPosition.PlayForward();
		yield return new WaitForSeconds(2f);
		Particles.startColor = new Color32(255, 114, 82, 255);
		_tweenPosition.ResetToBeginning();
	}

	protected override void Resize(float scale) {
		base.Resize(scale * 0.9f);
	}
}
