/*
 * A construction-finished marker on a building. It counts down on Timer ticks and fills its
 * progress bar. When done it shows itself and becomes clickable. Clicking it forwards the click to
 * the parent Unit. The static GetReward grants the level's rewards and removes the marker.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class ConstructConfirm : Cloud {
	
	public ProgressBar progressBar;
	private int leftTime;
	private int productTime;

	/// <summary>
	/// The level picks the "rew" entry: level 1 reads index 0. Keys are item ids and values are
	/// counts, both parsed as ints. The bonus coroutine runs on Treasures, so it keeps going after
	/// this marker is destroyed.
	/// </summary>
	private void Take(LitJson.JsonData unitInfo, int unitLevel) {
		var rew = unitInfo[unitInfo.Keys.Contains("devel") ? "devel" : "qdevel"]["rew"][unitLevel - 1];
		var rewards = new Dictionary<int, int>(rew.Count);
		foreach (string id in rew.Keys) {
			rewards.Add(int.Parse(id), int.Parse(rew[id].ToString()));
		}
		Treasures.instance.StartCoroutine(Treasures.instance.InstantiateBonus(rewards, transform.position, true));
		Stock.instance.AddAll(rewards);
		Destroy(gameObject);
	}

	/// <summary>
	/// A time of zero or less completes at once without subscribing. Otherwise Tick runs on every
	/// Timer tick until CompleteProduct unsubscribes it.
	/// </summary>
	public void Initialization(int leftTime) {
		this.leftTime = leftTime;
		if (leftTime <= 0) {
			CompleteProduct ();
			return;
		}
		productTime = leftTime;
		Timer.OnTick += Tick;
	}

	/// <summary>
	/// Progress is 1 - leftTime/productTime; for example, 25 left of 100 gives 0.75. Completion
	/// happens on the tick after leftTime reaches 0.
	/// </summary>
	private void Tick() {
		if (leftTime > 0) {
			leftTime --;
			var x = 1f - leftTime/(float)productTime;
			progressBar.SetProgress(x);
		}
		else {
			CompleteProduct ();
		}
	}
	
	public void CompleteProduct() {
		leftTime = 0;
		Timer.OnTick -= Tick;
		GetComponent<Collider>().enabled = true;
		progressBar.gameObject.SetActive(false);
		Particles.gameObject.SetActive (true);
		GetComponent<SpriteRenderer>().enabled = true;
		gameObject.SetActive (true);
		StartCoroutine(PunchPosition());
	}

	/// <summary>
	/// Ignored in replace mode. Otherwise the click goes to the parent Unit and the marker destroys
	/// itself.
	/// </summary>
	public override void MouseUp() {
		base.MouseUp ();
		if (MainCameraController.instance.replaceMode)
			return;
		var unit = transform.parent.GetComponent<Unit>();
		unit.Clicked();
		Destroy(gameObject);
	}

	void RefreshTime(int leftTime) {
		this.leftTime = leftTime;
		if (leftTime < 0)
			return;
		float x = 1f - leftTime/(float)productTime;
		progressBar.SetProgress(x);
	}

	/// <summary>
	/// The sprite only appears once the countdown has ended.
	/// </summary>
	public override void SetVisible(bool isVisible) {
		base.SetVisible(isVisible);
		GetComponent<SpriteRenderer>().enabled = leftTime <= 0 && isVisible;
	}

	protected override void Resize(float scale) {
		base.Resize(scale * 1.35f);
	}
	
	public void SetPos(GameObject parent) {
		var newPos = getTopOfSprite(parent, gameObject, CloudPos.BOTTOMCENTER);
		transform.localPosition = newPos;
	}

	public static void GetReward(GameObject parent, LitJson.JsonData unitInfo, int unitLevel) {
		var confirm = parent.GetComponentInChildren<ConstructConfirm>();
		if (confirm != null)
			confirm.Take(unitInfo, unitLevel);
	}
}
