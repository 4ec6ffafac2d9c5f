/*
 * Toggles an ad button that opens the ads window when clicked, hides itself instead when no ads
 * manager exists, and starts off in a friend's world.
 */
using UnityEngine;

public class AdsButton : MonoBehaviour {
	[SerializeField] bool isEnabled;

	UIRect.AnchorPoint bottomAnchor;
	float absolute;
	float relative;

	void Awake() {
		if (WorldManager.instance.IsFriendWorld) {
			isEnabled = false;
		}

		bottomAnchor = GetComponent<UISprite>().bottomAnchor;
		// The original anchor values are cached here so SetEnabled(true) can undo the off-screen
		// offset.
		absolute = bottomAnchor.absolute;
		relative = bottomAnchor.relative;

		SetEnabled(isEnabled);
	}

	public void Click() {
		if (UnityAdsManager.Instance != null) {
			UnityAdsManager.Instance.ShowWindow();
		} else {
			SetEnabled(false);
		}
	}

	public void SetEnabled(bool isActive) {
		if (isActive) {
			bottomAnchor.Set(relative, absolute);
			gameObject.SetActive(true);
		} else { // moving this button off the screen and setting it to inactive
			bottomAnchor.Set(1, 100); 
			gameObject.SetActive(false);
		}
	}
}
