/*
 * Routes all input queries through one static controller, created once as a TouchController.
 */
using UnityEngine;

public class InputController
{
	private static readonly IInputController currentController;

	static InputController()
	{
		currentController = new TouchController();
	}

	public static Vector3 InputPosition {
		get {
			return currentController.InputPosition;
		}
	}

	public static bool GetDown {
		get {
			return currentController.GetDown;
		}
	}

	public static bool GetUp {
		get {
			return currentController.GetUp;
		}
	}
}
