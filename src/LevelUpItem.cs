/*
 * Level-up reward icon that, when pressed, asks the level-up window (fetched on each enable) to
 * show the tooltip for its sid.
 */
using UnityEngine;

public class LevelUpItem : MonoBehaviour
{
	public int sid;
	public UILabel titleLabel;
	public UI2DSprite sprite;
	private LevelUpWindow window;

	private void OnEnable()
	{
		window = WindowManager.instance.GetWindow<LevelUpWindow>();
	}

	public void OnPress(bool isPressed)
	{
		if (isPressed && (bool)window)
		{
			window.ShowTipIfPressed(base.gameObject, sid.ToString());
		}
	}
}
