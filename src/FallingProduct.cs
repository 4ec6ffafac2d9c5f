using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows the materials a unit has just spent: an icon per material drops into the unit from above
/// (falling) or slides in from the side (askance), then everything is removed.
/// </summary>
public class FallingProduct : MonoBehaviour {

	private const float FlyTime = 0.8f;
	private const float Step = 0.3f;

	public void InitializationFalling(Dictionary<int, int> materials, GameObject parent) {
		Launch(materials, parent, new Vector3(0f, 3f, 0f));
	}

	public void InitializationAskance(Dictionary<int, int> materials, GameObject parent) {
		Launch(materials, parent, new Vector3(-3f, 2f, 0f));
	}

	private void Launch(Dictionary<int, int> materials, GameObject parent, Vector3 startOffset) {
		var parentSprite = parent.GetComponent<SpriteRenderer>();
		var target = parent.transform.position;
		var delay = 0f;

		foreach (var sid in materials.Keys) {
			var item = new GameObject("FallingProduct_" + sid);
			item.transform.parent = transform;
			item.transform.position = target + startOffset;

			var sprite = item.AddComponent<SpriteRenderer>();
			sprite.sprite = SpriteManager.instance.GetSprite(sid.ToString());
			if (parentSprite != null) {
				sprite.sortingLayerName = parentSprite.sortingLayerName;
				sprite.sortingOrder = parentSprite.sortingOrder + 1;
			}

			iTween.MoveTo(item, iTween.Hash("position", target, "time", FlyTime, "delay", delay, "easetype", iTween.EaseType.easeInQuart));
			delay += Step;
		}

		Destroy(gameObject, delay + FlyTime);
	}
}
