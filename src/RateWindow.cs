/*
 * Shows a rating prompt. OpenWindow reads optional flags from the parameter table, lays out the
 * checkbox and button, fills the localized labels, loads the character picture and plays a
 * scale-in tween. Rating opens the store page when a quick connectivity check passes; otherwise it
 * queues a no-internet window, and both paths close this window. CloseWindow releases the picture
 * and writes the inverse of dontShowAgain into the notification manager's showRate flag, so the
 * checkbox decides whether the prompt may appear again.
 */
using System.Collections;
using UnityEngine;
using SaveManagerNamespace;

public class RateWindow : Window
{
	public UILabel titleLabel;

	public UILabel messageLabel;

	public UILabel dontShowLabel;

	public UILabel rateLabel;

	/// <summary>
	/// Flipped by ChangeShowState on each checkbox click and read only in CloseWindow.
	/// </summary>
	public bool dontShowAgain;

	public GameObject buttonParticles;

	public GameObject button;

	public GameObject checkBox;

	[SerializeField]
	public UI2DSprite characterSprite;

	private Sprite loadedSprite;

	public void ChangeShowState()
	{
		SoundManager.Instance.PlaySingle("Click");
		dontShowAgain = !dontShowAgain;
	}

	/// <summary>
	/// With the checkbox shown, the button sits lower (y -224) below it. Without the checkbox, the
	/// button moves up to y -158 to take the freed space.
	/// </summary>
	public void Initialization(bool needParticles = false, bool needCheckBox = true)
	{
		if (needCheckBox)
		{
			NGUITools.SetActive(checkBox, value: true);
			button.transform.localPosition = new Vector3(0f, -224f, 0f);
		}
		else
		{
			NGUITools.SetActive(checkBox, value: false);
			button.transform.localPosition = new Vector3(0f, -158f, 0f);
		}
		if (needParticles)
		{
			NGUITools.SetActive(buttonParticles, value: true);
		}
		else
		{
			NGUITools.SetActive(buttonParticles, value: false);
		}
	}

	/// <summary>
	/// With setNow true, the picture is loaded from Resources and the widget is resized to the
	/// sprite's pixel size. With false, the widget drops its reference before the asset is
	/// unloaded.
	/// </summary>
	private void SetSprites(bool setNow)
	{
		if (setNow)
		{
			loadedSprite = Resources.Load<Sprite>("BigSprites/RateAndFb/RatePic");
			characterSprite.sprite2D = loadedSprite;
			characterSprite.MakePixelPerfect();
		}
		else
		{
			characterSprite.sprite2D = null;
			Resources.UnloadAsset(loadedSprite);
		}
	}

	public void RateNow()
	{
		RateChecked();
	}

	public void RateChecked()
	{
		SoundManager.Instance.PlaySingle("Click");
		if (NetworkManager.checkInternetQuick())
		{
			Application.OpenURL("https://play.google.com/store/apps/details?id=com.drasarex.TotemFarm");
			QuestManager.instance.CheckAction("social", "rate", "2706", 1);
			// The pref is written one second later through Invoke, which looks the method up by
			// its string name, so renaming InvokeSetInt would break this call without any compile
			// error.
			Invoke("InvokeSetInt", 1f);
			CloseWindow();
		}
		else
		{
			CloseWindow();
			WindowManager.instance.AddWindowToQueue<NoInternetWindow>(WindowPriority.Normal);
		}
	}

	private void InvokeSetInt()
	{
		PrefsManager.SetObj(PrefsTypes.ClickRateButton, 1);
	}

	public override void OpenWindow(int id, Hashtable contentParams)
	{
		base.OpenWindow(id);
		bool needParticles = false;
		bool needCheckBox = true;
		// When a key is missing, its default applies: no particles, checkbox shown.
		if (contentParams.ContainsKey("needParticles"))
		{
			needParticles = (bool)contentParams["needParticles"];
		}
		if (contentParams.ContainsKey("needCheckBox"))
		{
			needCheckBox = (bool)contentParams["needCheckBox"];
		}
		Initialization(needParticles, needCheckBox);
		titleLabel.text = Lang.localeDictionary["flash:1475570607984"];
		messageLabel.text = Lang.localeDictionary["flash:1477491308579"];
		dontShowLabel.text = Lang.localeDictionary["flash:1477561606916"];
		rateLabel.text = Lang.localeDictionary["flash:1477491389271"];
		SetSprites(setNow: true);
		iTween.ScaleFrom(base.gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.3f));
	}

	public override void CloseWindow(bool CascadeClose = false)
	{
		SetSprites(setNow: false);
		base.CloseWindow(CascadeClose);
		if (dontShowAgain)
		{
			NotificationManager.instance.showRate = false;
		}
		else
		{
			NotificationManager.instance.showRate = true;
		}
		// If the window closes before the ScaleFrom tween reaches full size, its scale is still
		// below 1. Forcing it back to one keeps the next open from starting shrunken.
		if (base.transform.localScale.x < 1f)
		{
			base.transform.localScale = Vector3.one;
		}
	}
}
