using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Cloud over a crafting building: the products of its queue, the number finished and the progress
/// of the one being made. A tap on it is a tap on the building.
/// </summary>
public class MaterialSampleQueue : Cloud {

	[SerializeField] private TextMesh countText;
	[SerializeField] private ProgressBar progressBar;

	private Building parentBuilding;
	private readonly List<string> queue = new List<string>();
	private int readyCount;
	private int leftTime;
	private float allTime;

	public void Create(Building building, string formulaId, int workTime) {
		parentBuilding = building;
		Add(formulaId, workTime);
	}

	/// <summary>
	/// Adds the product the building has started; one started with no time left is finished at once.
	/// </summary>
	public void Add(string formulaId, int workTime) {
		queue.Add(formulaId);
		if (workTime <= 0) {
			readyCount++;
		} else {
			allTime = int.Parse(GameData.instance.jsonData["crafting"][formulaId]["time"].ToString());
			leftTime = workTime;
			Timer.OnTick -= Tick;
			Timer.OnTick += Tick;
		}
		UpdateView();
	}

	public void RefreshTime(int workTime) {
		leftTime = workTime;
		UpdateView();
	}

	public void Finish() {
		Timer.OnTick -= Tick;
		leftTime = 0;
		readyCount++;
		UpdateView();
	}

	/// <summary>
	/// The finished products were collected: they leave the queue, and the cloud goes with the last.
	/// </summary>
	public void Take() {
		queue.RemoveRange(0, Mathf.Min(readyCount, queue.Count));
		readyCount = 0;
		if (queue.Count == 0) {
			Destroy(gameObject);
			return;
		}
		UpdateView();
	}

	public override void MouseUp() {
		if (MainCameraController.instance.replaceMode) {
			return;
		}

		RaycastThrow.Instance.pickedUnit = parentBuilding.gameObject;
		parentBuilding.Clicked();
	}

	private void Tick() {
		if (leftTime > 0) {
			leftTime--;
			UpdateView();
		}
	}

	private void UpdateView() {
		var shown = queue[Mathf.Min(readyCount, queue.Count - 1)];
		var outSid = GameData.instance.jsonData["crafting"][shown]["out"].ToString();
		GetComponent<SpriteRenderer>().sprite = SpriteManager.instance.GetSprite(outSid);
		countText.text = readyCount > 0 ? readyCount.ToString() : string.Empty;

		bool producing = leftTime > 0;
		progressBar.SwitchBar(producing);
		if (producing) {
			progressBar.SetProgress(Mathf.Clamp01(1f - leftTime / allTime));
		}
		Particles.gameObject.SetActive(readyCount > 0);
	}

	protected override void OnDestroy() {
		base.OnDestroy();
		Timer.OnTick -= Tick;
	}
}
