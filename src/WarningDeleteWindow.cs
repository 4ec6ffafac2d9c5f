/*
 * Asks the player to confirm deleting a unit, showing its name in the message and, optionally, a
 * sprite. OpenWindow reads the ConfirmReplace panel, the unit name and an optional incomeSprite
 * from contentParams. Both answers clear the static replace's isDuplicated flag. Only the delete
 * answer calls the panel's DeleteUnit before closing. Closing also clears the clicked object on
 * the main camera's RaycastThrow.
 */
using System.Collections;
using UnityEngine;

public class WarningDeleteWindow : Window {
	public UILabel titleLabel;
	public UILabel messageLabel;
	public UILabel deleteLabel;
	public UILabel noLabel;
	public UI2DSprite sprite;

	private ConfirmReplace panel;

	private void Start () {
		titleLabel.text = Lang.localeDictionary["flash:1478015738627"];
		deleteLabel.text = Lang.localeDictionary["flash:1382952379774"];
		noLabel.text = Lang.localeDictionary["flash:1396963190624"];
	}

	public void Initialization (ConfirmReplace panel, string unitName, string incomeSprite = "") {
		this.panel = panel;
		messageLabel.text = Locale.__e("flash:1382952379968", new[] {unitName});
		// Without an incomeSprite, the sprite widget keeps whatever it showed before.
		if (incomeSprite != string.Empty) {
			sprite.sprite2D = SpriteManager.instance.GetSprite(incomeSprite);
			sprite.keepAspectRatio = UIWidget.AspectRatioSource.Free;
			// After a pixel-perfect resize, the longer side is fixed at 120 and the other side
			// follows the aspect ratio. A 60 by 200 image is height-based and becomes 36 wide by
			// 120 high.
			sprite.MakePixelPerfect();
			if (sprite.height > sprite.width)
			{
				sprite.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;
				sprite.SetDimensions(10, 120);
			}
			else
			{
				sprite.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
				sprite.SetDimensions(120, 10);
			}
		}
	}

	public void DeleteUnit () {
		SoundManager.Instance.PlaySingle("Click");
		ConfirmReplace.replace.isDuplicated = false;
		panel.DeleteUnit(false);
		CloseWindow();
	}

	public void NotDeleteUnit () {
		SoundManager.Instance.PlaySingle("Click");
		ConfirmReplace.replace.isDuplicated = false;
		CloseWindow();
	}

	public override void OpenWindow(int id, Hashtable contentParams) {
		base.OpenWindow(id);
		string incomeSprite = string.Empty;
		if (contentParams.ContainsKey("incomeSprite"))
			incomeSprite = contentParams["incomeSprite"] as string;
		Initialization(contentParams["panel"] as ConfirmReplace, contentParams["unitName"] as string, incomeSprite);
		// Scale is forced to one before ScaleFrom, so the tween always ends at full size.
		gameObject.transform.localScale = Vector3.one;
		iTween.ScaleFrom(gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.5f));
	}

	public override void CloseWindow(bool CascadeClose = false) {
		base.CloseWindow(CascadeClose);
		Camera.main.GetComponent<RaycastThrow>().clickObject = null;
	}
}
