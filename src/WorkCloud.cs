/*
 * A cloud above a working unit that shows the first output material of a storage entry. Create
 * looks up storage/<sid>/outs in GameData's JSON, shows the sprite of its first key, and puts the
 * cloud's parts on the unit's sorting layer; failures are only logged. Clicks go to the unit. Take
 * spawns bonuses through Treasures and destroys the cloud. PunchPosition repeats a bounce with
 * random gaps of 5 to 10 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class WorkCloud : Cloud {

	private Unit unit;

	public void Create (Unit unit, string outMaterialSid) {
		this.unit = unit;
		try {
			foreach (string item in GameData.instance.jsonData["storage"][outMaterialSid]["outs"].Keys) {
				GetComponent<SpriteRenderer>().sprite = SpriteManager.instance.GetSprite(item);
				break;
			}

			SetStartDepth();

		} catch (System.Exception e) {
			Debug.LogError("WorkerCloud: " + e.Message);
		}
	}

	private void SetStartDepth() {
		string layerName = unit.GetComponent<Replace>().oldSortingLayerName; //получаем сортинг слой его юнита
		int sortEntNum = unit.GetComponent<SpriteRenderer>().sortingOrder; //получаем соотринг энтрю его юнита
		SpriteRenderer[] vs = this.GetComponentsInChildren<SpriteRenderer>(true);
		foreach (SpriteRenderer i in vs){//если объект не cloud тогда
			// Renderers for which CheckCloud returns true keep their own layer and order; e.g.
			// unit order 10 and part order 1 give 13 for the others.
			if (!CheckCloud(i)) {
				i.sortingLayerName = layerName; //то устанавливаем этой части сортинг слой юнита
				i.sortingOrder = sortEntNum + i.sortingOrder + 2; //к сортинг энтрю юнита, добавляем сортинг энтрю детали и +2
 			}
		}
	}

	public void Add(Dictionary <int, int> sidAndCount) {
	}

	public override IEnumerator PunchPosition() {
		float randomTime = UnityEngine.Random.Range(5f, 10f);
		yield return new WaitForSeconds (randomTime);
		iTween.PunchPosition (gameObject, iTween.Hash ("y", 0.5f, "time", 2));
		// Restarting by name lets StopCoroutine("PunchPosition") end the loop.
		StartCoroutine ("PunchPosition");
	}


	public override void MouseUp() {
		unit.Clicked();
	}

	public void Take(Dictionary<int, int> sidAndCount) {
			// Run on Treasures so the bonus coroutine keeps going after this cloud is destroyed.
			Treasures.instance.StartCoroutine(Treasures.instance.InstantiateBonus(sidAndCount, transform.position, true));
			Destroy(gameObject);
	}

	public void Finish() {
	}

	void CompleteProduct() {
	}

	void SetProgress(float progress) {
	}

	public void RefreshTime(int leftTime) {
	}

}
