/*
 * Shows one required item on the stonehenge renewal screen. Initialization sets the name, sprite
 * and an enough/not-enough look. A missing item shows a search button that opens a hint window.
 * While initialized, the item listens to StonehengeRenewWindow.InactiveButtonClick and punches its
 * search button and glow if the item is missing. OnDestroy removes that subscription, so the
 * static event holds no destroyed items.
 */
using System.Collections;
using SaveManagerNamespace;
using UnityEngine;

public class StonehengeItem : MonoBehaviour
{
	public const string halfTransparency = "FFFFFF86";

	public const string noTransparenct = "c";

	public UI2DSprite itemSprite;

	public UILabel nameLabel;

	public UISprite mark;

	public UISprite searchButton;

	public GameObject glow;

	private bool isPressed;

	private bool isEnough;

	private int sid;

	public const string DIARY = "flash:1478520019928";

	public const string BAG = "flash:1478520043280";

	public const string LANTERN = "flash:1478520078209";

	public const string COMPAS = "flash:1478520110657";

	public const string MAP = "flash:1478526188955";

	public void Initialization(int sid, bool isEnough)
	{
		// Each call adds another subscription. OnDestroy removes only one.
		StonehengeRenewWindow.InactiveButtonClick += PunchButton;
		this.sid = sid;
		this.isEnough = isEnough;
		nameLabel.text = GameData.instance.jsonData["storage"][sid.ToString()]["title"].ToString();
		itemSprite.sprite2D = SpriteManager.instance.GetSprite(sid.ToString());
		SpriteManager.MakeSpritePerfect(itemSprite, 98, 84);
		SetCorrectItemViev(isEnough);
	}

	public void OnSearchClick()
	{
		SoundManager.Instance.PlaySingle("Click");
		// Picks a hint text by sid. Any sid not listed falls through to the BAG text.
		string text = (sid == 212) ? Lang.localeDictionary["flash:1478520019928"] : (sid == 219) ? Lang.localeDictionary["flash:1478520110657"] : (sid == 217) ? Lang.localeDictionary["flash:1478520078209"] : (sid == 210) ? Lang.localeDictionary["flash:1478526188955"] : Lang.localeDictionary["flash:1478520043280"];
		Hashtable contentParams = new Hashtable
		{
			{
				"message",
				(!string.IsNullOrEmpty(text)) ? text : string.Empty
			},
			{
				"title",
				GameData.instance.jsonData["storage"][sid.ToString()]["title"].ToString()
			},
			{
				"style",
				WindowStyle.PinkStyle
			}
		};
		WindowManager.instance.helper.OpenSimpleWindow(0, WindowPriority.OverOtherWindows, contentParams, SimpleWindowType.Default);
	}

	private void OnPress(bool isDown)
	{
		if (isDown)
		{
			isPressed = true;
			ToolTipManager.instance.showTime = 60f;
			ToolTipManager.instance.ShowToolTipBySidAuto(base.transform.parent.parent.gameObject, base.gameObject, sid.ToString(), Vector2.one, new Vector2(0f, 40f), true, 24, false);
		}
		else
		{
			isPressed = false;
		}
	}

	public void SetCorrectItemViev(bool isEnough)
	{
		// Enough shows the tick mark with a full-opacity sprite. Not enough shows the search
		// button with a half-transparent sprite.
		NGUITools.SetActive(mark.gameObject, isEnough);
		NGUITools.SetActive(searchButton.gameObject, !isEnough);
		itemSprite.alpha = ((!isEnough) ? 0.5f : 1f);
	}

	private void OnDestroy()
	{
		StonehengeRenewWindow.InactiveButtonClick -= PunchButton;
	}

	private void PunchButton()
	{
		// Only missing items react. Both glow tweens are reset before playing so a repeat click
		// restarts the effect from the start.
		if (!isEnough)
		{
			iTween.PunchScale(searchButton.gameObject, iTween.Hash("y", 0.2f, "x", 0.2f, "time", 1f, "easetype", iTween.EaseType.easeOutElastic));
			NGUITools.SetActive(glow, true);
			glow.GetComponent<TweenAlpha>().ResetToBeginning();
			glow.GetComponent<TweenScale>().ResetToBeginning();
			glow.GetComponent<TweenAlpha>().PlayForward();
			glow.GetComponent<TweenScale>().PlayForward();
		}
	}
}
