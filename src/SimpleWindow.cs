/*
 * Shows a modal message window with a title, body text, a picture and a localized OK label, opened
 * through the window manager with a table of content parameters. OpenWindow reads the title,
 * message, optional picture key and style from that table and passes them to Initialization, which
 * shows either a large resource picture or an atlas icon and then applies the style. A caller may
 * register a one-shot purchase callback with SetPurchaseActionParams. CloseWindow releases the
 * loaded picture, raises the static close event, then runs that callback with the saved arguments
 * and clears it.
 */
using System;
using System.Collections;

using UnityEngine;


public class SimpleWindow : Window
{
	public delegate void simpleWinDelegate();
	/// <summary>
	/// Raised on every close of any instance, before the purchase callback runs; nothing here
	/// removes subscribers.
	/// </summary>
	public static event simpleWinDelegate CloseSimpleEvent;

	/// <summary>
	/// Holds at most one pending purchase callback; CloseWindow invokes it and sets it back to
	/// null.
	/// </summary>
	public Action<int, WindowPriority, Hashtable> CloseSimpleAction;
	
	// Lable
	[SerializeField] 
	private UILabel titleLabel;
	[SerializeField] 
	private UILabel messageLabel;
	[SerializeField]
	private UILabel okButtonLabel;
	
	
	// Sprite
	[SerializeField]
	private UI2DSprite defaultSprite;
	[SerializeField] 
	private UI2DSprite sprite;
	[SerializeField]
	private UI2DSprite outline;
	
	// Special Decors
	public const string SlaveSpriteName = "Slave";
	public const string OstrichSpriteName = "Ostrich";
	
	[SerializeField] 
	private GameObject titleDecors;
	
	[SerializeField] 
	private GameObject decors;
	[SerializeField] 
	private GameObject closeButton;
	[SerializeField] 
	private UISprite backGround;
	
	private WindowPriority actionParamPriority;
	private Hashtable actionParamTable;
	private Sprite _loadedSprite;

    int actionParamSid;

	private static SimpleWindow _instance;
	
	
	/// <summary>
	/// Initialization this window with required params
	/// </summary>
	/// <param name="title">Window's title</param>
	/// <param name="message">Body message</param>
	public void Initialization(string title, string message, string spriteKey, WindowStyle windowStyle = WindowStyle.NormalStyle)
	{
		
		okButtonLabel.text = Lang.localeDictionary["flash:1382952380242"];
		
		titleLabel.text = title;
		messageLabel.text = message;
		// The two named keys and a null key take the large-picture path; any other key is used as
		// an atlas sprite id for both the icon and its outline.
		switch (spriteKey)
		{
			case SlaveSpriteName:
			case OstrichSpriteName:
			case null:

				SetBigSprite(spriteKey);
			break;
			
			default:
				NGUITools.SetActive(defaultSprite.gameObject, false);
				NGUITools.SetActive(sprite.gameObject, true);
				sprite.sprite2D = SpriteManager.instance.GetSprite(spriteKey);
				NGUITools.SetActive(outline.gameObject, true);
				outline.sprite2D = SpriteManager.instance.GetSprite(spriteKey);
				// The outline is 5% wider than the icon it frames, e.g. an icon 200 wide gives an
				// outline 210 wide, with integer division truncating.
				outline.width = (sprite.width*105)/100;
			break;
		}


		// The style is applied last because the pink style hides the default picture that
		// SetBigSprite has just activated.
		CheckStyle(windowStyle);
	}

	private void CheckStyle(WindowStyle style)
	{
		switch (style)
		{
			case WindowStyle.NormalStyle:
				NGUITools.SetActive(decors, true);
				NGUITools.SetActive(closeButton, true);
				backGround.spriteName = "PaperBacking";
			break;

			case WindowStyle.PinkStyle:
				NGUITools.SetActive(decors, false);
				NGUITools.SetActive(closeButton, false);
				NGUITools.SetActive(defaultSprite.gameObject, false);
				backGround.spriteName = "PaperBackingPurple";
			break;
		}
	}

	private void SetBigSprite(string spriteKey)
	{
		// With a null key nothing is loaded and the default picture keeps whatever sprite it
		// already had, but it is still shown.
		if (spriteKey != null)
		{
			_loadedSprite = Resources.Load<Sprite>("BigSprites/Other/" + spriteKey);
			defaultSprite.sprite2D = _loadedSprite;
			switch(spriteKey)
			{
				case SlaveSpriteName:
					defaultSprite.transform.localPosition = new Vector2(-256, 10);

				break;
				
				case OstrichSpriteName:
					defaultSprite.transform.localPosition = new Vector2(-327, 10);
				break;
			}
		}
		NGUITools.SetActive(defaultSprite.gameObject, true);
		NGUITools.SetActive(sprite.gameObject, false);
		NGUITools.SetActive(outline.gameObject, false);
	}
	
	public static SimpleWindow instance
	{
		get
		{
			// Unity's object truth test treats a destroyed window as false, so after destruction
			// the window manager is asked again.
			if (_instance) return _instance;
			_instance = WindowManager.instance.GetWindow<SimpleWindow>() as SimpleWindow;
			return _instance;
		}
	}
	
	public void SetPurchaseActionParams(int sid, WindowPriority priority = WindowPriority.Normal, Hashtable table = null)
	{
		// If a callback is already pending the call is ignored, so the first caller's sid,
		// priority and table stay until the window closes.
		if (CloseSimpleAction != null) return;
		
		this.actionParamSid = sid;
		this.actionParamPriority = priority;
		this.actionParamTable = table;
		
		CloseSimpleAction += WindowManager.instance.helper.OpenPurchaseWindow;
	}
	
	public override void OpenWindow(int id, Hashtable contentParams = null)
	{
		base.OpenWindow(id);
		if (contentParams != null)
		{
			string title = contentParams["title"] as string;
			
			// Only an exact empty string hides the title decoration; a missing title gives null
			// and keeps it visible.
			if (title == string.Empty)
			{
				NGUITools.SetActive(titleDecors, false);
			}
			else
			{
				NGUITools.SetActive(titleDecors, true);
			}
			
			string name = title;
			string message = contentParams["message"] as string;
			WindowStyle style = WindowStyle.NormalStyle;
			// Without an incomeSprite entry the Slave picture is used.
			string incomeSprite = contentParams.Contains("incomeSprite") ? contentParams["incomeSprite"] as string : SlaveSpriteName;
			
			
			if (contentParams.Contains("style"))
			{
				style = (WindowStyle) contentParams["style"];
			}

			this.Initialization(name, message, incomeSprite, style);
		}
		iTween.ScaleFrom(gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.5f));
	}
	
	public override void CloseWindow(bool CascadeClose = false)
	{
		defaultSprite.sprite2D = null;
		// Releases the resource picture loaded by SetBigSprite, after the sprite reference to it
		// has been cleared.
		Resources.UnloadAsset(_loadedSprite);
		if (transform.localScale.x < 1f)
		{
			transform.localScale = Vector3.one;
		}
		if (CloseSimpleEvent != null)
		{
			CloseSimpleEvent();
		}
		
		if (CloseSimpleAction != null)
		{
			CloseSimpleAction(this.actionParamSid, this.actionParamPriority, this.actionParamTable);
			CloseSimpleAction = null;
		}
		
		base.CloseWindow(CascadeClose);
	}
}
