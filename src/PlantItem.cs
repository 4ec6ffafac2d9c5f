/*
 * Shows one plant choice in ProductFieldWindow, with its output sprite, title, price and lock
 * state, and lets the player plant it by dragging it onto a field or double-clicking it.
 * Initialization reads the plant's storage entry and must run before pressing or dragging. A press
 * lifts and enlarges the sprite and shows the window's tip and arrow; a release or drag start
 * undoes this. Planting goes through ProductItem, which spends the price materials and starts work
 * on the picked unit. Dragging instead hands off to a Hand on the field tile. A locked plant opens
 * the level window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;

public class PlantItem : UIDragDropItem, ISortable, IPressableItem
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

	private JsonData _itemData;

	private TweenAlpha shineAlfa;

	private TweenAlpha arrowAlfa;

	private Vector3 spriteInitialPosition;

	private ProductFieldWindow _parentWindow;

	private bool _isActive = true;

	private bool isLock;

	private bool haveClone;

	private int _unlockLevel;

	private int _price;

	private int _productTime;

	/// <summary>
	/// Toggling also switches the collider, so an inactive item is half transparent and cannot be
	/// touched.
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
			UIWidget widget = GetComponent<UIWidget>();
			widget.alpha = _isActive ? 1f : 0.5f;
			Collider itemCollider = GetComponent<Collider>();
			itemCollider.enabled = value;
		}
	}

	public string SidOut { get; private set; }

	public string PlantSid { get; private set; }

	public int SortOrder { get; set; }

	public bool IsHighlight { get; protected set; }

	protected override void Start()
	{
		base.Start();
		spriteInitialPosition = itemSprite.transform.localPosition;
		GetTweenAlfaShine();
		GetTweenArrowShine();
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
	/// _price is the first price entry read by position, SidOut is the last "outs" key that is not
	/// a currency, and SortOrder comes from "order". int.Parse throws if any of these values is
	/// missing or not numeric.
	/// </summary>
	public void Initialization(ProductFieldWindow parentWindow, string sid, int level)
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
	/// The plant is locked while its unlock level is above the user's level; then the sprite fades
	/// to 0.2 alpha and the level badge replaces the price block.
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
			isLock = false;
			itemSprite.color = Color.white;
			NGUITools.SetActive(levelLock, false);
			NGUITools.SetActive(priceBlock, true);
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

	/// <summary>
	/// Turning highlight off also restores the lock-dependent sprite color.
	/// </summary>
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
	/// Hiding the shine and arrow on disable keeps a highlight from reappearing when the item is
	/// shown again.
	/// </summary>
	protected override void OnDisable()
	{
		OffShine();
	}

	protected override void OnDrag(Vector2 delta)
	{
		base.OnDrag(delta);
		// Only vertical movement reaches the sprite, scaled down by 1.5: a drag of 30 units moves
		// it 20.
		itemSprite.transform.localPosition += new Vector3(0f, delta.y, 0f) / 1.5f;
	}

	/// <summary>
	/// Rather than dragging the card, this resets the press visuals and then acts on the field tile
	/// under the picked unit, falling back to any FieldTile in the scene.
	/// </summary>
	public override void StartDragging()
	{
		OnPress(false);
		FieldTile fieldTile = RaycastThrow.Instance.pickedUnit.GetComponentInChildren<FieldTile>();
		Debug.Log("1. " + (fieldTile != null ? fieldTile.name : "null"));
		if (fieldTile == null)
		{
			fieldTile = UnityEngine.Object.FindObjectOfType<FieldTile>();
		}
		Debug.Log("2. " + fieldTile.name);
		iTween.MoveTo(itemSprite.gameObject, iTween.Hash("y", spriteInitialPosition.y, "x", spriteInitialPosition.x, "islocal", true, "time", 0.3f));
		iTween.ScaleTo(itemSprite.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.5f));
		// A locked plant only opens the level window; an unlocked one closes the product window
		// and continues planting through a Hand created on the tile.
		if (isLock)
		{
			WindowManager.instance.helper.OpenSimpleWindow(int.Parse(fieldTile.sid), WindowPriority.OverOtherWindows, null, SimpleWindowType.LevelPlant);
		}
		else
		{
			WindowManager.instance.GetWindow<ProductFieldWindow>().CloseWindow(false);
			Debug.Log(fieldTile.gameObject.name + " " + PlantSid);
			fieldTile.CreateHand(fieldTile, PlantSid);
			Hand.instance.MouseDown(true);
		}
	}

	protected override void OnPress(bool isPressed)
	{
		// Subscribers are notified before the interactable check, so they hear about presses even
		// on items that cannot be used.
		InvokeOnPressEvent();
		if (!interactable)
		{
			return;
		}
		ProductFieldWindow window = WindowManager.instance.GetWindow<ProductFieldWindow>();
		if (!window)
		{
			return;
		}
		if (isPressed)
		{
			Debug.Log("PRESS111");
			haveClone = false;
			window.arrowTarget = itemSprite.transform;
			window.arrowEnabled = true;
			window.arrow.gameObject.SetActive(true);
			mTouch = UICamera.currentTouch;
			// mDragStartTime is moved ahead by the hold delay, so the drag can only start after
			// the press has been held that long.
			mDragStartTime = RealTime.time + pressAndHoldDelay;
			mPressed = true;
			_parentWindow.ShowTip(PlantSid, base.transform, isLock ? _unlockLevel : 0);
			// The press lifts the sprite 27 units and scales it to 1.2; the release below returns
			// it to its stored position and scale.
			iTween.MoveTo(itemSprite.gameObject, iTween.Hash("y", spriteInitialPosition.y + 27f, "islocal", true, "time", 0.3f));
			iTween.ScaleTo(itemSprite.gameObject, iTween.Hash("scale", Vector3.one * 1.2f, "time", 0.5f));
			return;
		}
		Debug.Log("PRESS222");
		window.arrowEnabled = false;
		window.arrow.localPosition = Vector3.zero;
		window.arrow.gameObject.SetActive(false);
		mPressed = false;
		mTouch = null;
		// The tip is hidden only while haveClone is false.
		if (_parentWindow != null && !haveClone)
		{
			_parentWindow.HideTip();
		}
		iTween.MoveTo(itemSprite.gameObject, iTween.Hash("y", spriteInitialPosition.y, "x", spriteInitialPosition.x, "islocal", true, "time", 0.3f));
		iTween.ScaleTo(itemSprite.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.5f));
	}

	public void InvokeOnPressEvent()
	{
		if (this.OnPressEvent != null)
		{
			this.OnPressEvent(this, EventArgs.Empty);
		}
	}

	protected override void OnDragDropRelease(GameObject surface)
	{
		ProductFieldWindow window = WindowManager.instance.GetWindow<ProductFieldWindow>();
		if (!window)
		{
			return;
		}
		window.HideTip();
		haveClone = false;
		// A locked plant dropped on a DropArea opens the level window for the picked unit, and
		// then this item is destroyed.
		if (isLock && surface != null && surface.tag == "DropArea")
		{
			string sid = RaycastThrow.Instance.pickedUnit.GetComponentInChildren<Unit>().sid;
			WindowManager.instance.helper.OpenSimpleWindow(int.Parse(sid), WindowPriority.OverOtherWindows, null, SimpleWindowType.LevelPlant);
			UnityEngine.Object.Destroy(base.gameObject);
		}
		else
		{
			if (surface != null)
			{
				// Dropping on an object with this item's own tag only runs the base handling,
				// without planting.
				if (surface.tag == base.tag)
				{
					base.OnDragDropRelease(surface);
					return;
				}
				if (surface.tag == "DropArea")
				{
					ProductItem();
				}
			}
			base.OnDragDropRelease(surface);
		}
	}

	protected void OnDoubleClick()
	{
		if (!isLock)
		{
			ProductItem();
		}
	}

	/// <summary>
	/// The price keys become material ids, each mapped to its amount: a price of {"3": 10} becomes
	/// {3: 10}. A plant with no "price" key needs nothing.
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
		// If the materials are there, they are taken, and the unit works until now plus levelTime;
		// otherwise the coin purchase window opens.
		if (Stock.instance.CheckMaterial(needMaterial, false))
		{
			Unit unitScript = RaycastThrow.Instance.pickedUnit.GetComponent<Unit>();
			Stock.instance.TakeAll(needMaterial, null, false);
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
}
