/*
 * Strip entry for one offer. Start reads the offer's JSON to pick its background, icon and
 * countdown format. A coroutine then updates the time label each second until the end time and
 * asks the sales presenter to remove the entry. Initialize must set sid and actType before Start,
 * since every lookup uses them. Clicking opens the window matching the offer type, and presses
 * toggle the main camera unless the interface is hidden.
 */
using System.Collections;
using TimeExtensions;
using UnityEngine;

public class SaleScrollItem : MonoBehaviour, ISortable
{
	[SerializeField] private GameObject shining;
	[SerializeField] private GameObject shine;
	
	[SerializeField] private UISprite mainBack;
	[SerializeField] private UI2DSprite itemSprite;
	[SerializeField] private UILabel label;

	[SerializeField] private TweenRotation tweenRotation;
	[SerializeField] private TweenAlpha tweenAlpha;
	
	[SerializeField] private GameObject ribbon;

	public int timeForBank;
	public int numberInScroll;

	public string sid;
	public string materialSid;
	public string actType;

	public int endTime;

	private ActionType _actionType;
	
	bool needShowTime;
	bool timeToString;

	public int SortOrder
	{
		get;
		set;
	}
	
	public void Initialize(string sid, string type)
	{
		actType = type;
		this.sid = sid;
	}

	void Start()
	{
		label.text = " " + Lang.localeDictionary["flash:1382952379793"];
		label.alignment = NGUIText.Alignment.Center;

		var jsonAction = GameData.instance.jsonData[actType][sid];

		// End time is the offer's start plus its duration in hours converted to seconds.
		endTime = SalesManager.Instance._offers[sid + "_" + actType].startTime + int.Parse(jsonAction["duration"].ToString()).HoursToSeconds();

		// With under 100 hours left, the label shows a countdown in timeToString format.
		if ((endTime - UnixTime.instance.GetNowTime()).ToHours() < 100)
		{
			needShowTime = true;
			timeToString = true;
		}
		
		switch (actType)
		{
			case "actions":
				if (jsonAction.Keys.Contains("type"))
				{
					// Without a type key, _actionType keeps its default value.
					_actionType = SalesManager.Instance.StringToActionType(jsonAction["type"].ToString());
				}
				if (_actionType == ActionType.Premium)
				{
					mainBack.spriteName = "PinkStar";
					tweenAlpha.PlayForward();
				}
				else if (_actionType == ActionType.Referal)
				{
					if (sid == "1135")
					{
						mainBack.spriteName = "WesternIco";	
					}
					else
					{
						mainBack.spriteName = "DreamsIco";
					}

					ribbon.SetActive(false);
					Destroy(tweenRotation);
					itemSprite.gameObject.SetActive(false);
				}
				else if (sid == "529")
				{
					mainBack.spriteName = "SaleWinterGiftIcon";
					
					ribbon.SetActive(false);
					Destroy(tweenRotation);
					itemSprite.gameObject.SetActive(false);
					// This offer always shows its time. With 100 or more hours left, timeToString
					// stays false, so the label uses the days format.
					needShowTime = true;
				}
				else
				{
					mainBack.spriteName = "SaleBack";
					Destroy(tweenRotation);
				}
				break;
			case "sales":
			case "bulks":
			case "bigsale":
				mainBack.spriteName = "SaleBack";
				Destroy(tweenRotation);
				// Text is centered with at least 24 hours left and left-aligned below that.
				label.alignment = (endTime - UnixTime.instance.GetNowTime()).ToHours() >= 24 ? NGUIText.Alignment.Center : NGUIText.Alignment.Left;
				break;
		}

		if (actType != "bigsale")
		{
			// The material id is the first element of an items array or the first key of an items
			// object. A bigsale takes the sID of its first items element instead.
			if (jsonAction.Keys.Contains("items"))
			{
				if (jsonAction["items"].IsArray)
				{
					for (var i = 0; i < jsonAction["items"].Count; i++)
					{
						materialSid = jsonAction["items"][i].ToString();
						break;
					}
				}
				else
				{
					foreach (string key in jsonAction["items"].Keys)
					{
						materialSid = key;
						break;
					}
				}
			}
		}
		else
		{
			materialSid = jsonAction["items"][0]["sID"].ToString();
		}

		itemSprite.sprite2D = SpriteManager.instance.GetSprite(materialSid);

		if (actType != "bulks")
		{
			// Known currency ids replace the material sprite with a shop sprite; bulks offers
			// always show the hammer.
			if (!string.IsNullOrEmpty(materialSid))
			switch (int.Parse(materialSid))
			{
				case (int) Mainstay.Gold:
					itemSprite.sprite2D = SpriteManager.instance.GetShopSpriteByName("gold_04");
					break;
				case (int) Mainstay.Crystal:
					itemSprite.sprite2D = SpriteManager.instance.GetShopSpriteByName("crystal_04");
					break;
				case (int) Mainstay.Energy:
					itemSprite.sprite2D = SpriteManager.instance.GetShopSpriteByName("energy3");
					break;
				case (int) Mainstay.Cookie:
					itemSprite.sprite2D = SpriteManager.instance.GetShopSpriteByName("cookie1");
					break;
			}
		}
		else
		{
			itemSprite.sprite2D = SpriteManager.instance.GetMaterialSpriteByName("hammer");
		}
		StartCoroutine(Tick());
	}
	
	/// <summary>
	/// Schedules one rotation 10 to 14 seconds later.
	/// </summary>
	public void RepeatRotation()
	{
		var timeForActionWindow = Random.Range(10, 15);
		Invoke("Rotate", timeForActionWindow);
	}

	private void Rotate()
	{
		if (tweenRotation)
		{
			tweenRotation.ResetToBeginning();
			tweenRotation.PlayForward();
		}
	}

	public void DisableShining()
	{
		if (shining)
		{
			NGUITools.SetActive(shining, false);
		}
	}

	/// <summary>
	/// Shows the shine overlay for one second.
	/// </summary>
	public void MakeShine()
	{
		NGUITools.SetActive(shine, true);
		Invoke("StopShine", 1f);
	}

	private void StopShine()
	{
		NGUITools.SetActive(shine, false);
	}

	public void OnClick()
	{
		SoundManager.Instance.PlaySingle("Click");
		var wParams = new Hashtable {{"saleId", sid}};

		switch (actType)
		{
			case "actions":
				WindowManager.instance.helper.OpenActionWindow(sid);
				MakeShine();
				break;
			case "sales":
			case "bulks":
				wParams.Add("setType", actType);
				WindowManager.instance.AddWindowToQueue<SalesSetsWindow>(WindowPriority.OverOtherWindows, wParams);
				break;
			case "bigsale":
				WindowManager.instance.AddWindowToQueue<BigsaleWindow>(WindowPriority.OverOtherWindows, wParams);
				break;
		}
	}

	public void SetNewBankTime(int newTime)
	{
		// newTime is in seconds from now. It becomes an absolute end time, which the running Tick
		// loop picks up on its next check.
		endTime = newTime + UnixTime.instance.GetNowTime();
	}

	IEnumerator Tick()
	{
		while (endTime > UnixTime.instance.GetNowTime())
		{
			if (needShowTime)
			{
				label.text = timeToString
				? TimeConverter.timeToString(endTime - UnixTime.instance.GetNowTime())
				: TimeConverter.timeToDays(endTime - UnixTime.instance.GetNowTime());
			}
			yield return new WaitForSeconds(1f);
		}
		TopPanelBridge.UIPanel.GetSalesPresenter().DeleteSaleScrollItem(this);
	}
	
	void OnPress(bool isDown)
	{
		if (InterfaceManager.instance.isHide)
		{
			return;
		}

		MainCameraController.instance.EnableDisableCamera(isDown, false, false);
	}
}
