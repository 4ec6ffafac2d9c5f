/*
 * Countdown window for trees, animals and treasure-giving units: besides the remaining time and
 * gem price it shows the unit's icon, the item it yields and how many more uses it has left.
 * Initialization picks the buttons by unit kind, lays out the title with SetMultiWordLable, then
 * fills icons and layout through one of the two Switch methods before starting the Tick countdown.
 * Payment goes through CheckGems, which opens either the purchase flow or a confirm window whose
 * callback SpeedUp takes the gems, finishes the unit's work and closes. OpenWindow subscribes
 * RefreshTime to server time sync and CloseWindow removes it again.
 */
using System;
using System.Linq;
using LitJson;
using System.Collections;
using System.Text;
using System.Collections.Generic;
using UnityEngine;

public class SpeedWindowExtended : Window
{
	public UI2DSprite mainBack;
	public GameObject clickButton;
	public GameObject fertilizeButton;
	
	public UILabel speedPrice;
	public UILabel speedUnitName;
	public UILabel leftTimeLabel;
	public UILabel disappearTimeTitleLabel;
	public UILabel disappearTimeLabel;
	public UILabel speedLabel;
	public UISprite backSprite;
	[SerializeField]
	private UISprite backInnerSprite;
	public UISprite progressBar;
	
	public UI2DSprite fromIcon;
	public UI2DSprite toIcon;
	
	public Vector2 delta;

	public int startTime;
	public int finishTime;
	public int leftTime;
	
	
	/// <summary>
	/// Kept between openings; only a Golden unit overwrites it, so other kinds reuse the last
	/// value.
	/// </summary>
	private bool needAdd;
	private int speedPriceCount;
	private string productSid;
	private float allTime;

	private Unit pickedUnit;

	public UISprite decor_1;
	public UISprite decor_2;
	
	private void Initialization(int startTime, int finishTime)
	{
		NGUITools.SetActive(clickButton, true);
		speedLabel.text = Lang.localeDictionary["flash:1382952380104"];
		this.startTime = startTime;
		this.finishTime = finishTime;

		// Must be set before CalculateSpeedPriceCount, which reads it.
		allTime = finishTime - startTime;

		CalculateSpeedPriceCount();

		speedPrice.text = speedPriceCount.ToString();

		pickedUnit = RaycastThrow.Instance.pickedUnit.GetComponent<Unit>();

		if(pickedUnit is FieldTile)
		{
			NGUITools.SetActive(clickButton, false);
			NGUITools.SetActive(fertilizeButton, true);
		}
		else
		{
			NGUITools.SetActive(clickButton, true);
			NGUITools.SetActive(fertilizeButton, false);
		}
		// Runs before the Switch methods because SwitchForGoldenAndWalken may move the title label
		// again afterwards.
		SetMultiWordLable();

		if (pickedUnit.type == "tree" || pickedUnit.type == "animal")
		{
			SwitchForAnimalsAndTrees();
		}
		else if (pickedUnit is Golden || pickedUnit is WalkenGolden || pickedUnit is Tribute  || pickedUnit is Changer)
		{
			SwitchForGoldenAndWalken();
		}
		else
		{
			Debug.LogWarning("Speed window: NOT my UNIT");
		}
		
		disappearTimeTitleLabel.text = Locale.__e(pickedUnit.type == "tree" ? "flash:1382952379960" : "flash:1403797940774");

		allTime = finishTime - startTime;
		leftTime = finishTime - UnixTime.instance.GetNowTime();
		
		leftTimeLabel.text = TimeConverter.timeToString(leftTime);
		// allTime is a float, so e.g. a 10000 s job with 2500 s left fills the bar to 0.75.
		progressBar.fillAmount = (1 - leftTime / allTime);
		
		StartCoroutine("Tick");
	}

	/// <summary>
	/// Maps the total duration in seconds to a gem price in four bands: under 8 h costs 1, under 12
	/// h 2, under 24 h 3, otherwise 4; e.g. 36000 s costs 2 and exactly 86400 s costs 4.
	/// </summary>
	private void CalculateSpeedPriceCount()
	{
		if (allTime < 28800f)
		{
			speedPriceCount = 1;
		}
		else if (allTime < 43200f)
		{
			speedPriceCount = 2;
		}
		else if (allTime < 86400f)
		{
			speedPriceCount = 3;
		}
		else
		{
			speedPriceCount = 4;
		}
	}

	private void SwitchForAnimalsAndTrees()
	{
		string sidFrom = pickedUnit.sid;
		fromIcon.sprite2D = SpriteManager.instance.GetSprite(sidFrom);
		fromIcon.GetComponent<ClickTipOnCollider>().Initialization(this.gameObject, int.Parse(sidFrom), false, false);
		SpriteManager.MakeSpritePerfect(fromIcon, 94, 94);
		// Shows the remaining uses as capacity minus one, e.g. a capacity of 3 shows 2.
		disappearTimeLabel.text = (pickedUnit.capacity - 1).ToString();

		// Storage entries list their outputs under either "out" or "outs"; "out" wins when
		// present.
		JsonData storageOutsUnit = GameData.instance.jsonData["storage"][sidFrom].Keys.Contains("out")
							  ? GameData.instance.jsonData["storage"][sidFrom]["out"]
							  : GameData.instance.jsonData["storage"][sidFrom]["outs"];
		
		// Currency outputs are skipped, and the last remaining key in iteration order becomes the
		// product shown.
		foreach (string key in storageOutsUnit.Keys.Where(key => !Stock.IsCurrency(int.Parse((key).ToString()))))
		{
			productSid = key;
		}
		
		toIcon.sprite2D = SpriteManager.instance.GetSprite(productSid);
		toIcon.GetComponent<ClickTipOnCollider>().Initialization(this.gameObject, int.Parse(productSid), false, false);
		SpriteManager.MakeSpritePerfect(toIcon, 80, 80);
		
		
		if (pickedUnit.type == "tree" || pickedUnit.type == "animal")
		{
			backSprite.SetDimensions(338,322);
			backSprite.transform.parent.localPosition = new Vector3(0, 67f,0);
			backSprite.transform.localPosition = new Vector3(0, 65f,0);
			backSprite.ResizeCollider();

			backInnerSprite.alpha = 255;
			
			NGUITools.SetActive(disappearTimeTitleLabel.gameObject, true);
			NGUITools.SetActive(disappearTimeLabel.gameObject, true);
		}
		else
		{
			backSprite.SetDimensions(338,219);
			backSprite.transform.parent.localPosition = new Vector3(0, 67, 0);
			backSprite.transform.localPosition = new Vector3(0, 100, 0);
			backSprite.ResizeCollider();

			backInnerSprite.alpha = 0;
            
			NGUITools.SetActive(disappearTimeTitleLabel.gameObject, false);
			NGUITools.SetActive(disappearTimeLabel.gameObject, false);
		}

	}

	private void SwitchForGoldenAndWalken()
	{
		if (pickedUnit is Golden)
		{
			needAdd = pickedUnit.GetComponent<Golden>().needAdditional;
		}
		
		string sidFrom = pickedUnit.sid;
		fromIcon.sprite2D = SpriteManager.instance.GetSprite(sidFrom);
		fromIcon.GetComponent<ClickTipOnCollider>().Initialization(this.gameObject, int.Parse(sidFrom), false, false);
		SpriteManager.MakeSpritePerfect(fromIcon, 94, 94);

		JsonData goldenOuts = GameData.instance.jsonData["storage"][sidFrom];
		// Uses the "shake" treasure list when it exists and is non-empty, otherwise the "treasure"
		// list.
		string treasures = (goldenOuts.Keys.Contains("shake") && !string.IsNullOrEmpty(goldenOuts["shake"].ToString())) ? goldenOuts["shake"].ToString() : goldenOuts["treasure"].ToString();
		Dictionary<int, int> ret = new Dictionary<int, int>(Treasures.instance.Generate(treasures, needAdd, Treasures.TreasureType.SIMPLE));

		int sidRet = 0;
		bool isIsland = false;
		// Stops at a gem result; otherwise sidRet ends as the last generated key.
		foreach (KeyValuePair<int, int> pair in ret)
		{
			sidRet = pair.Key;
			if (sidRet == Sid.Gem)
			{
				isIsland = true;
				break;
			}
		}

		// When a gem is among the generated results the speed-up button is hidden.
		if (isIsland)
		{
			NGUITools.SetActive(clickButton, false);
		}
		
		// A non-empty collection entry of the result replaces the result as the shown icon and
		// tooltip id.
		string nextSid = GameData.instance.jsonData["storage"][sidRet.ToString()]["collection"].ToString();

		if (nextSid != string.Empty)
		{
			int nextInt = int.Parse(GameData.instance.jsonData["storage"][sidRet.ToString()]["collection"].ToString());
			toIcon.sprite2D = SpriteManager.instance.GetSprite(nextInt.ToString());
			toIcon.GetComponent<ClickTipOnCollider>().Initialization(this.gameObject, nextInt, false, false);

		}
		else
		{
			toIcon.sprite2D = SpriteManager.instance.GetSprite(sidRet.ToString());
			toIcon.GetComponent<ClickTipOnCollider>().Initialization(this.gameObject, sidRet, false, false);
		}

		SpriteManager.MakeSpritePerfect(toIcon, 80, 80);


		disappearTimeLabel.text = (pickedUnit.capacity -1).ToString();
		// Any nonzero capacity uses the tall layout with the remaining-uses row and moves the
		// title to y 288; a capacity of zero collapses the back panel and hides that row.
		if (pickedUnit.capacity != 0)
		{
			backSprite.SetDimensions(338,322);
			backSprite.transform.parent.localPosition = new Vector3(0, 67f,0);
			backSprite.transform.localPosition = new Vector3(0, 65f,0);
			backSprite.ResizeCollider();

			backInnerSprite.alpha = 255;
			
			NGUITools.SetActive(disappearTimeTitleLabel.gameObject, true);
			NGUITools.SetActive(disappearTimeLabel.gameObject, true);
			
			speedUnitName.transform.localPosition = new Vector3(0, 288, 0);
		}
		else
		{
			backSprite.SetDimensions(338,219);
			backSprite.transform.parent.localPosition = new Vector3(0, 5, 0);
			backSprite.transform.localPosition = new Vector3(0, 106, 0);
			backSprite.ResizeCollider();

			backInnerSprite.alpha = 0;
         
			NGUITools.SetActive(disappearTimeTitleLabel.gameObject, false);
			NGUITools.SetActive(disappearTimeLabel.gameObject, false);
		}
	}

	private IEnumerator Tick()
	{
		// Clamping to 1 guarantees one loop step, so a timer already past its end closes the
		// window after one second.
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
		// Converts the inspector fractions into pixels once; OnDrag compares against these values.
		delta.x *= Screen.width;
		delta.y *= Screen.height;

		

	}

	private void OnDrag(Vector2 delta)
	{			
		Vector2 temp = new Vector2(Math.Abs(UICamera.currentTouch.totalDelta.x) - this.delta.x, Math.Abs(UICamera.currentTouch.totalDelta.y) - this.delta.y);
		
		// Either axis reaching its threshold closes, e.g. delta.y 0.05 on an 800-pixel-high screen
		// closes after a 40-pixel vertical drag.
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
			
		// A field tile closes right after the hand is created; for other units the window stays
		// open until SpeedUp closes it or the timer runs out.
		if (pickedUnit is FieldTile)
		{
			CreateHand();
			CloseWindow();
		}
		else
		{
			CheckGems();
		}
	}

	private void SetMultiWordLable()
	{
		Unit un = RaycastThrow.Instance.pickedUnit.GetComponent<Unit>();
		string getLongName = GameData.instance.jsonData["storage"][un.sid]["title"].ToString();
		// A title with a space or newline gets a two-line layout in which the first space becomes
		// a line break, e.g. "Old Oak Tree" becomes "Old\nOak Tree".
		if (getLongName.Contains(" ") || getLongName.Contains("\n"))
		{
			speedUnitName.gameObject.transform.localPosition = new Vector3(speedUnitName.gameObject.transform.localPosition.x,
																			250,
																			speedUnitName.gameObject.transform.localPosition.z);
			speedUnitName.overflowMethod = UILabel.Overflow.ResizeFreely;
			
			StringBuilder s = new StringBuilder(getLongName);
			int tempValue = getLongName.IndexOf(' ');
			if (tempValue >= 0)
				s[tempValue] = '\n';
			getLongName = s.ToString();
			
			speedUnitName.maxLineCount = 2;
			speedUnitName.fontSize = 31;
			speedUnitName.spacingY = -27;
			speedUnitName.text = getLongName;
			
			decor_1.SetAnchor(speedUnitName.gameObject, 0f, -86, 0f, -10, 0f, 2, 0f, 30);
			decor_2.SetAnchor(speedUnitName.gameObject, 1f, 0, 0f, -10, 1f, 84, 0f, 30);
			decor_1.ResetAnchors();
			decor_2.UpdateAnchors();
		}
		else
		{
			speedUnitName.gameObject.transform.localPosition = new Vector3(speedUnitName.gameObject.transform.localPosition.x,
																		250,
																		speedUnitName.gameObject.transform.localPosition.z);
			speedUnitName.fontSize = 50;
			speedUnitName.maxLineCount = 1;
			speedUnitName.text = getLongName;
			speedUnitName.spacingY = 0;
			speedUnitName.overflowMethod = UILabel.Overflow.ResizeFreely;
			
			decor_1.SetAnchor(speedUnitName.gameObject, 0f, -84, 0f, 0, 0f, 0, 0f, 39);
			decor_2.SetAnchor(speedUnitName.gameObject, 1f, 0, 0f, 0, 1f, 84, 0f, 39);
			decor_1.ResetAnchors();
			decor_2.UpdateAnchors();
		}

		// Overrides the position set above: Animal and FoodPlant units put the title at y 300, all
		// others at 226, with x reset to 0.
		if (RaycastThrow.Instance.pickedUnit.GetComponent<Unit>() is Animal ||
			RaycastThrow.Instance.pickedUnit.GetComponent<Unit>() is FoodPlant)
		{
			speedUnitName.gameObject.transform.localPosition = new Vector3(0, 300, 0);
		}
		else
		{
			speedUnitName.gameObject.transform.localPosition = new Vector3(0, 226, 0);
		}
	}

	public void SpeedUp()
	{
		StatData inStat = new StatData(){ StatType = StatisticType.objects, Controller = pickedUnit.type, Action = "speedUp", Sid = pickedUnit.sid };
		Stock.instance.Take(Sid.Gem, speedPriceCount, inStat);

		AchivementManager.instance.CheckAction("boost", "boost", 0, 1);

		pickedUnit.GetComponent<Unit>().FinishWork();
		
		CloseWindow();
	}

	void CheckGems()
	{
		var window = WindowManager.instance.helper;
		// Unlike SpeedWindow, a shortage opens the purchase flow without closing this window.
		if (Stock.instance.GetMaterialCount(Sid.Gem) < speedPriceCount)
		{
			window.OpenSimpleAndPurchaseWindows(Sid.Gem, WindowPriority.Count);
		}
		else
		{
			// SpeedUp runs only after the player confirms; no gems are taken here.
			window.OpenConfirmWindow(SpeedUp, Sid.Gem, speedPriceCount);
			
		}
	}
	
	void CreateHand()
	{
		Unit un = pickedUnit.GetComponent<Unit>();
		Hand.instance.CreateHand(un, 345.ToString());
	}
	
	public override void RefreshTime()
	{
		allTime = finishTime - startTime;
		leftTime = finishTime - UnixTime.instance.GetNowTime();
		// A finish time already past is held at 1, so the running Tick closes the window on its
		// next step.
		if (leftTime <= 0)
			leftTime = 1;
		leftTimeLabel.text = TimeConverter.timeToString(leftTime);
		progressBar.fillAmount = 1 - leftTime / allTime;
	}

	public override void OpenWindow(int id, Hashtable contentParams = null)
	{
		base.OpenWindow(id);
		// Needs contentParams with boxed int startTime and finishTime; a null table or a missing
		// key throws here.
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

		// Pairs with the subscription in OpenWindow, so a closed window no longer receives time
		// refreshes.
		UnixTime.OnServerTimeSync -= RefreshTime;
	}
}
