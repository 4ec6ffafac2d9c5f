/*
 * Reads the left mouse button and pointer position straight from Unity's Input on every query.
 */
using UnityEngine;

public class MouseController : IInputController
{
	public Vector3 InputPosition {
		get {
			return Input.mousePosition;
		}
	}

	public bool GetDown {
		get {
			return Input.GetMouseButtonDown(0);
		}
	}

	public bool GetUp {
		get {
			return Input.GetMouseButtonUp(0);
		}
	}

	public bool GetStatus {
		get {
			return Input.GetMouseButton(0);
		}
	}
}
