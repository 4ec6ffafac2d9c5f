using UnityEngine;

/// <summary>
/// One dropped piece of a reward in the world: it jumps out where the reward appeared and, when
/// tapped or after a short wait, flies to the matching HUD counter and disappears.
/// </summary>
public class BonusItemResource : MonoBehaviour {

	private const float WaitTime = 2f;
	private const float FlyTime = 1f;

	public int sid;

	private SpriteRenderer _spriteRenderer;
	private bool isFlying;

	public SpriteRenderer SpriteRenderer {
		get { return _spriteRenderer ?? (_spriteRenderer = GetComponent<SpriteRenderer>()); }
	}

	private void Start() {
		SpriteRenderer.sprite = SpriteManager.instance.GetSprite(sid.ToString());
		var dropPoint = transform.position + new Vector3(Random.Range(-1f, 1f), Random.Range(-0.5f, 0.5f), 0f);
		iTween.MoveTo(gameObject, iTween.Hash("position", dropPoint, "time", 0.5f, "easetype", iTween.EaseType.easeOutElastic));
		Invoke("MouseUp", WaitTime);
	}

	public void MouseUp() {
		if (isFlying) {
			return;
		}

		isFlying = true;
		CancelInvoke("MouseUp");

		var target = transform.position;
		var ray = Camera.main.ScreenPointToRay(TopPanelBridge.UIPanel.GetPixelPosition(sid));
		RaycastHit hit;
		if (Physics.Raycast(ray, out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer("World"))) {
			target = hit.point;
		}

		iTween.Stop(gameObject);
		iTween.MoveTo(gameObject, iTween.Hash("position", target, "time", FlyTime, "easetype", iTween.EaseType.easeInQuart));
		Destroy(gameObject, FlyTime);
	}
}
