/*
 * Moves an NGUI widget by accumulated drag deltas, applying the total as its local position on
 * every physics step.
 */
using UnityEngine;

public class DragOutObject : MonoBehaviour {
	/// <summary>
	/// Starts at zero, so the first FixedUpdate places the object at its parent's origin.
	/// </summary>
	Vector3 needTransform;
	Transform thisTransform;
	UIRoot mRoot;

	void Start() {
		thisTransform = transform;
		mRoot = NGUITools.FindInParents<UIRoot>(thisTransform.parent);
	}

	void FixedUpdate() {
		thisTransform.localPosition = needTransform;
	}

	void OnDrag(Vector2 delta) {
		// Deltas are scaled by UIRoot.pixelSizeAdjustment to turn screen pixels into UI units.
		OnDragDropMove((Vector3)delta * mRoot.pixelSizeAdjustment);
	}

	public void OnDragDropMove(Vector3 delta) {
		needTransform += delta;
	}
}
