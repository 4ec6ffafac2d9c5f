/*
 * Prompts the player to connect Facebook. OpenWindow localizes the texts, reads the optional
 * needParticles and needCheckBox flags, scales the window in and loads the character picture.
 * Initialization places the button to fit the check box and, if Facebook is already connected,
 * records this at once through LoginChecked. Login either connects or queues a no-internet window,
 * closing in both cases, and CloseWindow unloads the picture and sets from dontShowAgain whether
 * the Facebook notice shows again.
 */
using System.Collections;
using SaveManagerNamespace;
using UnityEngine;

public class LoginNoticeWindow : Window
{
	/// <summary>
	/// Id reported to QuestManager together with the social/facebook action in LoginChecked.
	/// </summary>
	public static string FbConnectController = "2704";

	public bool dontShowAgain;

	public GameObject checkBox;

	public GameObject button;

	public UILabel messageLabel;

	public UILabel buttonLabel;

	public UILabel dontShowLabel;

	public GameObject buttonParticles;

	[SerializeField]
	public UI2DSprite characterSprite;

	private Sprite loadedSprite;

	public void Initialization(bool needCheckBox = false, bool needParticles = false)
	{
		if (needCheckBox)
		{
			NGUITools.SetActive(checkBox, true);
			button.transform.localPosition = new Vector3(130f, -73.1f, 0f);
		}
		else
		{
			NGUITools.SetActive(checkBox, false);
			button.transform.localPosition = new Vector3(130f, -106.4f, 0f);
		}
		NGUITools.SetActive(buttonParticles, needParticles);
		if (SocialNetworking.instance.IsFBLogged)
		{
			LoginChecked();
		}
	}

	private void SetSprites(bool setNow)
	{
		if (setNow)
		{
			loadedSprite = Resources.Load<Sprite>("BigSprites/RateAndFb/FbPic");
			characterSprite.sprite2D = loadedSprite;
			characterSprite.MakePixelPerfect();
		}
		else
		{
			characterSprite.sprite2D = null;
			Resources.UnloadAsset(loadedSprite);
		}
	}

	public void ChangeShowState()
	{
		SoundManager.Instance.PlaySingle("Click");
		dontShowAgain = !dontShowAgain;
	}

	public void Login()
	{
		SoundManager.Instance.PlaySingle("Click");
		if (NetworkManager.checkInternetQuick())
		{
			SocialNetworking.instance.ConnectToFB();
			CloseWindow();
		}
		else
		{
			WindowManager.instance.AddWindowToQueue<NoInternetWindow>(WindowPriority.Normal, null);
			CloseWindow();
		}
	}

	/// <summary>
	/// Static, so it can be called without an instance of this window.
	/// </summary>
	public static void LoginChecked()
	{
		PrefsManager.SetObj(PrefsTypes.NeedConnectFb, 1);
		QuestManager.instance.CheckAction("social", "facebook", FbConnectController, 1);
	}

	public override void OpenWindow(int id, Hashtable contentParams = null)
	{
		messageLabel.text = Lang.localeDictionary["flash:1477491163779"];
		buttonLabel.text = Lang.localeDictionary["flash:1477491240812"];
		dontShowLabel.text = Lang.localeDictionary["flash:1477561606916"];
		base.OpenWindow(id);
		bool needParticles = false;
		bool needCheckBox = false;
		if (contentParams != null)
		{
			// Missing keys read as null from a Hashtable, so absent flags stay false.
			if (contentParams["needParticles"] != null)
			{
				needParticles = (bool)contentParams["needParticles"];
			}
			if (contentParams["needCheckBox"] != null)
			{
				needCheckBox = (bool)contentParams["needCheckBox"];
			}
		}
		iTween.ScaleFrom(base.gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.3f));
		Initialization(needCheckBox, needParticles);
		SetSprites(true);
	}

	public override void CloseWindow(bool CascadeClose = false)
	{
		SetSprites(false);
		base.CloseWindow(CascadeClose);
		// If the window closes during its 0.3 s scale-in, its scale is set back to one, so the
		// next opening starts at full size.
		if (base.transform.localScale.x < 1f)
		{
			base.transform.localScale = Vector3.one;
		}
		// On every close, a ticked "don't show again" turns the Facebook notice off; otherwise the
		// notice is turned on.
		if (dontShowAgain)
		{
			NotificationManager.instance.showFB = false;
		}
		else
		{
			NotificationManager.instance.showFB = true;
		}
	}
}
