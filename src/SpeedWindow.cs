/*
 * Shows the remaining time of the unit the player picked, with a progress bar, a gem price and
 * either a speed-up or a fertilize button. OpenWindow reads startTime and finishTime, and
 * Initialization fills the view and starts the Tick coroutine, which counts down once per second
 * and closes the window at zero. While the window is open, server time sync calls RefreshTime;
 * OpenWindow subscribes it and CloseWindow unsubscribes it, so the two must stay paired. Click
 * either starts the fertilize hand for a field tile or asks for gem payment through a confirm
 * window whose callback finishes the unit's work.
 */
using System;
using System.Collections;
using UnityEngine;

public class SpeedWindow : Window
{
	public GameObject clickButton;
	
	public UILabel speedUnitName;
	public UILabel leftTimeLabel;
	public UILabel speedPrice;
	public UILabel speedLabel;
	public UI2DSprite objectSprite;
	public UISprite progressBar;
	[SerializeField] 
	private UILabel leftTimeDescriptionLabel;
	[SerializeField] 
	private GameObject fertilizeButton;
	[SerializeField] 
	private UISprite fertilizeButtonWidget;
	[SerializeField] 
	private UILabel fertilizeButtonLabel;
	
	
	public Vector2 delta;

	private int speedPriceCount;
	public int startTime;
	public int finishTime;
	public int leftTime;
	private float allTime;

	private Unit pickedUnit;
	private GameObject buttonParticle;

	private void Initialization(int startTime, int finishTime)
	{
		speedLabel.text = Lang.localeDictionary["flash:1382952380104"];
		leftTimeDescriptionLabel.text = Lang.localeDictionary["flash:1480445283203"];
		fertilizeButtonLabel.text = Lang.localeDictionary["flash:1480444982650"];
		ParticleManager.instance.GenerateScaledParticle(ParticleType.ButtonPart, fertilizeButtonWidget);
		this.startTime = startTime;
		this.finishTime = finishTime;

		// Price is 1 gem for a total duration up to 3600 s and 2 gems above that, e.g. 3600 gives
		// 1 and 3601 gives 2.
		speedPriceCount = (finishTime - startTime <= 3600) ? 1 : 2;
		speedPrice.text = speedPriceCount.ToString();

		pickedUnit = RaycastThrow.Instance.pickedUnit.GetComponent<Unit>();

		string sid = string.Empty;
		if (pickedUnit is FieldTile)
		{
			FieldTile fieldTile = pickedUnit.GetComponent<FieldTile>();
			if (fieldTile.productSid != "0" && fieldTile.workTime > 0)
			{
				sid = fieldTile.outSid.ToString();
				objectSprite.sprite2D = SpriteManager.instance.GetSprite(sid);
			}

			NGUITools.SetActive(clickButton, false);
			NGUITools.SetActive(fertilizeButton, true);
		}
		else
		{
			sid = pickedUnit.sid;
			objectSprite.sprite2D = SpriteManager.instance.GetSprite(sid);

			NGUITools.SetActive(clickButton, true);
			NGUITools.SetActive(fertilizeButton, false);
		}

		SpriteManager.MakeSpritePerfect(objectSprite, 72, 72);
		
		speedUnitName.text = GameData.instance.jsonData["storage"][pickedUnit.sid]["title"].ToString();
		objectSprite.GetComponent<ClickTipOnCollider>().Initialization(this.gameObject, int.Parse(sid), false, false);
		
		allTime = finishTime - startTime;
		
		int nowTime = UnixTime.instance.GetNowTime();
		
		leftTime = finishTime - nowTime;
		
		leftTimeLabel.text = TimeConverter.timeToString(leftTime);
		
		// allTime is a float, so this is a real fraction, e.g. start 0, finish 7200 and now 1800
		// give leftTime 5400 and a fill of 0.25.
		progressBar.fillAmount = 1 - leftTime / allTime;
		
		StartCoroutine("Tick");
	}

	private IEnumerator Tick()
	{
		// Clamping to 1 makes the loop run at least one step, so a timer that has already ended
		// still closes the window after one second.
		if(leftTime<1)
			leftTime = 1;
	
		while(leftTime>0)
		{
			yield return new WaitForSeconds(1f);
			
			leftTime--;
			if (leftTime < 0)
				leftTime = 0;
				
			progressBar.fillAmount = 1 - leftTime / allTime;
			
			leftTimeLabel.text = TimeConverter.timeToString(leftTime);
		}
		
		CloseWindow();
	}

	private void Start()
	{
		delta.x *= Screen.width;
		delta.y *= Screen.height;
	}

	private void OnDrag(Vector2 delta)
	{			
		Vector2 temp = new Vector2(Math.Abs(UICamera.currentTouch.totalDelta.x) - this.delta.x, Math.Abs(UICamera.currentTouch.totalDelta.y) - this.delta.y);
		
		// Closes when the total drag on either axis reaches its threshold, e.g. 0.1 on a
		// 1000-pixel-wide screen means 100 pixels.
		if(temp.x >= 0f || temp.y >= 0f)
		{
			CloseWindow();
		}
	}

	private void OnClick()
	{
		CloseWindow();
	}

	public override void Click()
	{
		var sound = SoundManager.Instance;
		sound.PlaySingle("Click");
		
		if (pickedUnit is FieldTile)
		{
			CreateHand();
		}
		else
		{
			SpeedUp();
		}

		// The window closes 0.1 s later in both branches, including after a confirm window has
		// been opened.
		StartCoroutine(CloseWindowWithDelay());
	}

	private IEnumerator CloseWindowWithDelay()
	{
		yield return new WaitForSeconds(0.1f);
		CloseWindow();
	}

	void SpeedUp()
	{
		var window = WindowManager.instance.helper;
		
		// With too few gems this window closes and the purchase flow opens; otherwise payment
		// waits for the confirm window, which calls ConfirmedSpeedUp.
		if (Stock.instance.GetMaterialCount(Sid.Gem) < speedPriceCount)
		{
			CloseWindow();
			window.OpenSimpleAndPurchaseWindows(Sid.Gem, WindowPriority.Count);
		}
		else
		{
			window.OpenConfirmWindow(ConfirmedSpeedUp, Sid.Gem, speedPriceCount);
			
		}
	}

	public void ConfirmedSpeedUp()
	{
		AchivementManager.instance.CheckAction("boost", "boost", 0, 1);
		StatData inStat = new StatData(){ StatType = StatisticType.objects, Controller = pickedUnit.type, Action = "speedUp", Sid = pickedUnit.sid };
		Stock.instance.Take(Sid.Gem, speedPriceCount, inStat);
		pickedUnit.FinishWork();
	}

	void CreateHand()
	{
		string target = 345.ToString();
		((FieldTile)pickedUnit).CreateHand(pickedUnit, target);
	}
	public override void RefreshTime()
	{
		allTime = finishTime - startTime;
		leftTime = finishTime - UnixTime.instance.GetNowTime();
		// A finish time already past is held at 1, so the running Tick loop ends on its next step
		// instead of showing a negative time.
		if (leftTime <= 0)
			leftTime = 1;
		leftTimeLabel.text = TimeConverter.timeToString(leftTime);
		progressBar.fillAmount = 1 - leftTime / allTime;		
	}
	public override void OpenWindow(int id, Hashtable contentParams)
	{
		base.OpenWindow(id);
		// contentParams must hold boxed int values under both keys, or these unboxing casts throw.
		Initialization((int)contentParams["startTime"], (int)contentParams["finishTime"]);
		iTween.ScaleFrom(this.gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.5f));
		UnixTime.OnServerTimeSync += RefreshTime;
	}
	
	public override void CloseWindow(bool CascadeClose = false)
	{
		base.CloseWindow(CascadeClose);
		if (transform.localScale.x < 1f)
		{
			transform.localScale = new Vector3(1f, 1f, 1f);
		}
		// Stops the button particle started in Initialization.
		ParticleManager.instance.StopVisualEffects();

		UnixTime.OnServerTimeSync -= RefreshTime;
	}
	
}
