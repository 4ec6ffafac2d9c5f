using UnityEngine;

/// <summary>
/// Cloud over a unit telling the player what it waits for: building, a bomb, a hand, a lily or a
/// required item. A tap on it is a tap on the unit.
/// </summary>
public class NotificationSample : Cloud {

	[SerializeField] private SpriteRenderer itemSprite;
	[SerializeField] private Sprite buildSprite;
	[SerializeField] private Sprite bombSprite;
	[SerializeField] private Sprite handSprite;
	[SerializeField] private Sprite lilySprite;

	public void MakeBuildNotification() {
		SetItemSprite(buildSprite);
	}

	public void MakeBombNotification() {
		SetItemSprite(bombSprite);
	}

	public void MakeHandNotification() {
		SetItemSprite(handSprite);
	}

	public void MakeLilyNotification() {
		SetItemSprite(lilySprite);
	}

	public void SetItemSprite(Sprite sprite) {
		itemSprite.sprite = sprite;
	}

	public void SetPos(GameObject parent) {
		transform.localPosition = getTopOfSprite(parent, gameObject, CloudPos.BOTTOMCENTER);
	}

	public override void MouseUp() {
		var unit = GetComponentInParent<Unit>();
		if (MainCameraController.instance.replaceMode || unit == null) {
			return;
		}

		RaycastThrow.Instance.pickedUnit = unit.gameObject;
		unit.Clicked();
	}
}
