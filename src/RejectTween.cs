using UnityEngine;

/// <summary>
/// Put on an object while iTween moves it for a hint (the camera flying to a unit): a touch stops
/// the move, so the player is not fought for the camera. It removes itself when the move is over.
/// </summary>
public class RejectTween : MonoBehaviour {

	private void Update() {
		if (Input.GetMouseButtonDown(0)) {
			iTween.Stop(gameObject);
			Destroy(this);
			return;
		}

		if (GetComponent<iTween>() == null) {
			Destroy(this);
		}
	}
}
