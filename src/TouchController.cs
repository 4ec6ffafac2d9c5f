/*
 * Presents touches as a single pointer: it follows one finger, reports its position, and flags
 * down and up when the touch count goes from zero to some and back. Results are computed once per
 * frame, on the first property read.
 */
using UnityEngine;

public class TouchController : IInputController
{
	private bool flagIsCurrentFinger;

	/// <summary>
	/// Static, so the cursor and the tracked finger are shared by all instances.
	/// </summary>
	private static Vector3 cursorPositionVector;

	private int fingerCountBefore;

	private bool mouseDownFlag;

	private bool mouseUpFlag;

	private int currentFrame;

	private static int currentFingerID = -1;

	public Vector3 InputPosition {
		get {
			this.CheckController();
			return TouchController.cursorPositionVector;
		}
	}

	public bool GetDown {
		get {
			this.CheckController();
			return this.mouseDownFlag;
		}
	}

	public bool GetUp {
		get {
			this.CheckController();
			return this.mouseUpFlag;
		}
	}

	public bool GetStatus {
		get {
			return Input.touchCount > 0;
		}
	}

	private void CheckController()
	{
		if (this.currentFrame == Time.frameCount) {
			return;
		}
		this.RecalculateTouches();
		this.RecalculateStatus();
		this.currentFrame = Time.frameCount;
	}

	/// <summary>
	/// Keeps following the tracked finger while it is down; when it lifts, tracking moves to the
	/// first touch, and with no touches the last position is kept.
	/// </summary>
	private void RecalculateTouches()
	{
		this.flagIsCurrentFinger = false;
		if (Input.touchCount <= 0) {
			currentFingerID = -1;
			return;
		}
		for (int i = 0; i < Input.touchCount; i++) {
			if (Input.touches[i].fingerId == currentFingerID) {
				this.flagIsCurrentFinger = true;
				TouchController.cursorPositionVector = Input.touches[i].position;
				return;
			}
		}
		if (this.flagIsCurrentFinger) {
			return;
		}
		currentFingerID = Input.touches[0].fingerId;
		TouchController.cursorPositionVector = Input.touches[0].position;
	}

	private void RecalculateStatus()
	{
		this.mouseDownFlag = false;
		this.mouseUpFlag = false;
		int touchCount = Input.touchCount;
		// Compared with the count seen on the last frame any property was read, so a press and
		// release between reads go unreported.
		if (touchCount > 0 && this.fingerCountBefore == 0) {
			this.mouseDownFlag = true;
		}
		if (touchCount == 0 && this.fingerCountBefore > 0) {
			this.mouseUpFlag = true;
		}
		this.fingerCountBefore = touchCount;
	}
}
