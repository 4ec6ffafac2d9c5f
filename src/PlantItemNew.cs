/*
 * Plant choice card for ProductFieldWindowNew, with the same data loading, lock and highlight
 * logic as PlantItem plus a buy button. A buy click plants through a Hand on the field tile and
 * closes the parent window 0.1 seconds later. Presses only show and hide the parent window's tip
 * and set the hold-to-drag start time. Initialization must run before any click, since it sets the
 * parent window and plant id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;

public class PlantItemNew : UIDragDropItem, ISortable, IPressableItem
{
	public event EventHandler OnPressEvent;

	[SerializeField]
	private GameObject shine;

	[SerializeField]
	private GameObject arrow;

	[SerializeField]
	private GameObject levelLock;

	[SerializeField]
	private GameObject priceBlock;

	[SerializeField]
	private UILabel titleLabel;

	[SerializeField]
	private UILabel priceLabel;

	[SerializeField]
	private UI2DSprite itemSprite;

	[SerializeField]
	private GameObject buyButton;

	private JsonData _itemData;

	private TweenAlpha shineAlfa;

	private TweenAlpha arrowAlfa;

	private Vector3 spriteInitialPosition;

	private ProductFieldWindowNew _parentWindow;

	private bool _isActive = true;

	private bool isLock;

	private bool haveClone;

	private int _unlockLevel;

	private int _price;

	private int _productTime;

	/// <summary>
	/// Only setting false changes the visuals, giving half alpha and a disabled collider; setting
	/// true just stores the flag.
	/// </summary>
	public bool IsActive
	{
		get
		{
			return _isActive;
		}
		set
		{
			_isActive = value;
			if (!_isActive)
			{
				UIWidget widget = GetComponent<UIWidget>();
				widget.alpha = 0.5f;
				Collider itemCollider = GetComponent<Collider>();
				itemCollider.enabled = value;
			}
		}
	}

	public string SidOut { get; private set; }

	public string PlantSid { get; private set; }

	public int SortOrder { get; set; }

	public bool IsHighlight { get; protected set; }

	protected void Start()
	{
		base.Start();
		spriteInitialPosition = itemSprite.transform.localPosition;
		GetTweenAlfaShine();
		GetTweenArrowShine();
	}

	/// <summary>
	/// Locked plants ignore the click. The tile is the one under the picked unit, or any FieldTile
	/// in the scene if there is none.
	/// </summary>
	public void OnBuyClick()
	{
		if (!isLock)
		{
			FieldTile fieldTile = RaycastThrow.Instance.pickedUnit.GetComponentInChildren<FieldTile>();
			if (fieldTile == null)
			{
				fieldTile = UnityEngine.Object.FindObjectOfType<FieldTile>();
			}
			fieldTile.CreateHand(fieldTile, PlantSid);
			StartCoroutine(CloseWithDelay());
		}
	}

	/// <summary>
	/// The parent window is closed after a 0.1 second real wait rather than in the same frame as
	/// the click.
	/// </summary>
	private IEnumerator CloseWithDelay()
	{
		yield return new WaitForSeconds(0.1f);
		_parentWindow.CloseWindow(false);
	}

	private void GetTweenAlfaShine()
	{
		if (shineAlfa == null)
		{
			shineAlfa = shine.GetComponent<TweenAlpha>();
		}
	}

	private void GetTweenArrowShine()
	{
		if (arrowAlfa == null)
		{
			arrowAlfa = arrow.GetComponent<TweenAlpha>();
		}
	}

	/// <summary>
	/// The same parsing as PlantItem applies: the price is the first entry by position, and the
	/// output sprite comes from the last non-currency "outs" key.
	/// </summary>
	public void Initialization(ProductFieldWindowNew parentWindow, string sid, int level)
	{
		haveClone = false;
		_parentWindow = parentWindow;
		_unlockLevel = level;
		PlantSid = sid;
		_itemData = GameData.instance.jsonData["storage"][PlantSid];
		_price = int.Parse(_itemData["price"][0].ToString());
		_productTime = int.Parse(_itemData["levelTime"].ToString());
		SortOrder = int.Parse(_itemData["order"].ToString());
		SidOut = _itemData["outs"].Keys.LastOrDefault((string key) => !Stock.IsCurrency(int.Parse(key)));
		itemSprite.sprite2D = SpriteManager.instance.GetSprite(SidOut);
		NGUITools.CalculateNextDepth(base.gameObject);
		UpdateLock();
		UpdateLabels();
	}

	/// <summary>
	/// The item counts as locked while the unlock level is above the user's level; the sprite then
	/// drops to 0.2 alpha and the badge shows that level.
	/// </summary>
	public void UpdateLock()
	{
		if (_unlockLevel > User.instance.userLevel)
		{
			isLock = true;
			itemSprite.color = new Color(1f, 1f, 1f, 0.2f);
			NGUITools.SetActive(levelLock, true);
			NGUITools.SetActive(priceBlock, false);
			levelLock.GetComponentInChildren<UILabel>().text = _unlockLevel.ToString();
		}
		else
		{
			NGUITools.SetActive(priceBlock, true);
			isLock = false;
			itemSprite.color = Color.white;
			NGUITools.SetActive(levelLock, false);
		}
	}

	private void UpdateLabels()
	{
		titleLabel.text = _itemData["title"].ToString();
		priceLabel.text = _price.ToString();
	}

	private void ResetAlfas()
	{
		GetTweenAlfaShine();
		shineAlfa.ResetToBeginning();
		shineAlfa.PlayForward();
		GetTweenArrowShine();
		arrowAlfa.ResetToBeginning();
		arrowAlfa.PlayForward();
	}

	public void Highlight(bool flag)
	{
		if (flag)
		{
			ResetAlfas();
			NGUITools.SetActive(shine, true);
			NGUITools.SetActive(arrow, true);
		}
		else
		{
			itemSprite.color = isLock ? new Color(1f, 1f, 1f, 0.2f) : new Color(1f, 1f, 1f);
			OffShine();
		}
		IsHighlight = flag;
	}

	public void OffShine()
	{
		NGUITools.SetActive(shine, false);
		NGUITools.SetActive(arrow, false);
	}

	/// <summary>
	/// The price map becomes material ids mapped to amounts, for example {"3": 10} becomes {3: 10}.
	/// The StatData tags the spending as a "field" action by the unit's type for this plant.
	/// </summary>
	private void ProductItem()
	{
		JsonData itemData = GameData.instance.jsonData["storage"][PlantSid];
		List<string> keys = new List<string>();
		if (itemData.Keys.Contains("price"))
		{
			keys = new List<string>(itemData["price"].Keys);
		}
		Dictionary<int, int> needMaterial = keys.ToDictionary(int.Parse, (string needSid) => int.Parse(itemData["price"][needSid].ToString()));
		if (Stock.instance.CheckMaterial(needMaterial, false))
		{
			Unit unitScript = RaycastThrow.Instance.pickedUnit.GetComponent<Unit>();
			StatData stat = new StatData
			{
				StatType = StatisticType.objects,
				Controller = unitScript.type,
				Action = "field",
				Sid = PlantSid
			};
			Stock.instance.TakeAll(needMaterial, stat, false);
			int nowTime = UnixTime.instance.GetNowTime();
			int timeWorkStop = nowTime + _productTime;
			unitScript.StartWork(0, timeWorkStop, PlantSid);
			Treasures.instance.GenerateFallingObjects(needMaterial, unitScript.gameObject);
			MainCameraController.instance.EnableDisableCamera(false);
			QuestManager.instance.CheckAction(unitScript.type, "crafting", PlantSid, 1);
			WindowManager.instance.GetWindow<ProductFieldWindow>().CloseWindow(false);
		}
		else
		{
			WindowManager.instance.helper.OpenSimpleAndPurchaseWindows(Sid.Coin, WindowPriority.Count);
		}
	}

	/// <summary>
	/// Nothing happens unless a ProductFieldWindow is open. A press schedules the hold-to-drag time
	/// and shows the tip, passing the unlock level only when locked; a release hides the tip.
	/// </summary>
	protected override void OnPress(bool isPressed)
	{
		ProductFieldWindow window = WindowManager.instance.GetWindow<ProductFieldWindow>();
		if (!window)
		{
			return;
		}
		if (isPressed)
		{
			mDragStartTime = RealTime.time + pressAndHoldDelay;
			_parentWindow.ShowTip(PlantSid, base.transform, isLock ? _unlockLevel : 0);
		}
		else if (_parentWindow != null)
		{
			_parentWindow.HideTip();
		}
	}
}
