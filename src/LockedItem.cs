using UnityEngine;

/// <summary>
/// The lock shown on a closed zone; it fades away when the zone opens.
/// </summary>
public class LockedItem : MonoBehaviour {

	public void Destroy(float time) {
		iTween.ColorTo(gameObject, new Color(1f, 1f, 1f, 0f), time);
		Destroy(gameObject, time);
	}
}
