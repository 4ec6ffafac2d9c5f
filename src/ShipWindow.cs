/*
 * Two-column transfer window between the player's stock and the ship hold. Each side keeps a
 * dictionary from item sid to its grid tile, and Initialization syncs both from Stock and
 * SceneGameData.shipSidAndCount. The two transfer methods update stored counts, backpack usage and
 * quest progress, then move, create or destroy tiles depending on what remains on each side. Both
 * transfer methods act on draggedObject, so the caller must set it first, as MoveAllToStock does
 * for each hold entry. OnHelp and Highlight single out one tile for guidance, and CloseWindow
 * undoes that highlight and saves the click count.
 */
using LitJson;
using SaveManagerNamespace;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ShipWindow : Window
{
	[SerializeField]
	private GameObject _upgradeButton;
	[SerializeField]
	private GameObject _unloadButton;
	public Collider[] closeColliders;
	public TweenPosition shipTween;
	public TweenPosition stockTween;
	public GameObject shipItemPrefab;
	public GameObject stockDropContainer;
	public GameObject shipDropContainer;
	public GameObject greenArrows;
	public UILabel shipTitleLabel;
	public UILabel stockTitleLabel;
	public UILabel flyLabel;
	public UILabel shipCapacityLabel;
	public UILabel aleartLabel;
	public UILabel upgradeButtonLabel;
	public UIScrollView shipScroll;
	public UIScrollView stockScroll;
	public GameObject unloadButtonGlow;
	public UIGrid shipGrid;
	public UIGrid stockGrid;
	[HideInInspector]
	public GameObject draggedObject;
	private GameObject _upgradeButtonPatricle;
	/// <summary>
	/// Sort order of the highlighted tile before Highlight set it to 0; CloseWindow restores it.
	/// </summary>
	private int oldSortOrder = -1;
	/// <summary>
	/// Map an item sid to its tile in the stock grid or the ship grid, with at most one tile per
	/// sid on each side.
	/// </summary>
	private readonly Dictionary<int, GameObject> stockSidAndGo = new Dictionary<int, GameObject>();
	private readonly Dictionary<int, GameObject> shipSidAndGo = new Dictionary<int, GameObject>();
	private ShipItem highlightedStockItem;
	private int _clickCount;
	/// <summary>
	/// Ship grid sorting captured at Start, so CloseWindow can undo the Custom sorting that
	/// Highlight sets.
	/// </summary>
	private UIGrid.Sorting shipGridSorting;

	private void Start()
	{
		// Both grids share one comparison, which takes effect when Highlight switches a grid to
		// Custom sorting.
		stockGrid.onCustomSort = new Comparison<Transform>(Helper.SortUIGrid);
		shipGrid.onCustomSort = new Comparison<Transform>(Helper.SortUIGrid);
		shipGridSorting = shipGrid.sorting;
		shipTitleLabel.text = Lang.localeDictionary["flash:1408027518943"];
		stockTitleLabel.text = Lang.localeDictionary["flash:1382952379767"];
		upgradeButtonLabel.text = Lang.localeDictionary["flash:1393580216438"];
		aleartLabel.text = Lang.localeDictionary["flash:1418642098384"];
		flyLabel.text = Lang.localeDictionary["flash:1382952380219"];
	}

	public void Initialization(bool needButonShine = false)
	{
		// Loads the saved level before recomputing capacity, so the label shows the persisted
		// limit.
		BackPack.packLevel = SceneGameData.instance.backPackLevel;
		BackPack.RefreshCapacity();
		shipCapacityLabel.text = Stock.instance.backPackValue + "/" + Stock.instance.backPackLimit;
		stockGrid.sorting = UIGrid.Sorting.Alphabetic;
		NGUITools.SetActive(flyLabel.transform.parent.gameObject, !WorldManager.instance.IsTreasureIslandWorld);
		Dictionary<int, int> stock = Stock.instance.GetStock(false);
		// In the treasure island world every non-currency item is listed; elsewhere, only items
		// the stock reports as visible are listed.
		foreach (KeyValuePair<int, int> keyValuePair in stock)
		{
			if (WorldManager.instance.IsTreasureIslandWorld)
			{
				if (Stock.IsCurrency(keyValuePair.Key))
					continue;
			}
			else if (!Stock.instance.IsVisibleInStock(keyValuePair.Key))
				continue;
			// An existing tile is updated in place, even to a count of 0. A new tile is created
			// only for a nonzero count.
			if (stockSidAndGo.ContainsKey(keyValuePair.Key))
			{
				GameObject gameObject = stockSidAndGo[keyValuePair.Key];
				ShipItem component = gameObject.GetComponent<ShipItem>();
				component.count = keyValuePair.Value;
				component.countLabel.text = keyValuePair.Value.ToString();
			}
			else if (keyValuePair.Value != 0)
			{
				GameObject child = NGUITools.AddChild(stockGrid.gameObject, shipItemPrefab);
				child.tag = "StockContainer";
				ShipItem shipItem = child.GetComponent<ShipItem>();
				shipItem.sid = keyValuePair.Key;
				shipItem.count = keyValuePair.Value;
				stockSidAndGo.Add(keyValuePair.Key, child);
			}
		}
		// Stale tiles are collected first and removed after the loop, because the Where query is
		// still enumerating stockSidAndGo.
		List<int> intList = new List<int>();
		foreach (KeyValuePair<int, GameObject> keyValuePair in stockSidAndGo.Where(pair => !stock.ContainsKey(pair.Key)))
		{
			Destroy(stockSidAndGo[keyValuePair.Key]);
			intList.Add(keyValuePair.Key);
		}
		foreach (int key in intList)
			stockSidAndGo.Remove(key);
		stockGrid.repositionNow = true;
		foreach (KeyValuePair<int, int> current in SceneGameData.instance.shipSidAndCount.GetDictionary(false))
		{
			if (current.Value != 0)
			{
				if (shipSidAndGo.ContainsKey(current.Key))
				{
					GameObject gameObject = shipSidAndGo[current.Key];
					ShipItem component = gameObject.GetComponent<ShipItem>();
					component.count = current.Value;
					component.countLabel.text = current.Value.ToString();
				}
				else
				{
					GameObject child = NGUITools.AddChild(shipGrid.gameObject, shipItemPrefab);
					child.tag = "ShipContainer";
					ShipItem shipItem = child.GetComponent<ShipItem>();
					shipItem.sid = current.Key;
					shipItem.count = current.Value;
					shipSidAndGo.Add(current.Key, child);
				}
			}
		}
		shipGrid.repositionNow = true;
		// The empty-hold notice shows only when the ship grid has no tiles, and each grid scrolls
		// only with more than six tiles.
		NGUITools.SetActive(aleartLabel.gameObject, shipGrid.GetChildList().Count == 0);
		stockScroll.enabled = stockGrid.GetChildList().Count > 6;
		shipScroll.enabled = shipGrid.GetChildList().Count > 6;
		_upgradeButton.GetComponent<TweenScale>().enabled = needButonShine;
		// Restores the persisted travel-button click count; CloseWindow saves it back.
		_clickCount = (int)PrefsManager.GetObj(PrefsTypes.NeedShineCount);
	}

	public void ArrowsOn()
	{
		NGUITools.SetActive(greenArrows, true);
		iTween.ScaleFrom(greenArrows, iTween.Hash("scale", Vector3.zero, "easetype", iTween.EaseType.easeOutElastic, "time", 0.8f));
	}

	/// <summary>
	/// Moves count units of sid from stock to hold. It updates the hold count, backpack usage and
	/// load quests, takes the units from Stock, then fixes the tiles. draggedObject must be the
	/// stock tile being moved.
	/// </summary>
	public void AddToShipHoldFromStock(int sid, int count)
	{
		if (SceneGameData.instance.shipSidAndCount.ContainsKey(sid))
			SceneGameData.instance.shipSidAndCount[sid] += count;
		else
			SceneGameData.instance.shipSidAndCount.Add(sid, count);
		Stock.instance.backPackValue += count;
		QuestManager.instance.CheckAction("user", "load", "765", count);
		QuestManager.instance.CheckAction("user", "load", sid.ToString(), count);
		Stock.instance.Take(sid, count, null);
		ShipItem component = draggedObject.GetComponent<ShipItem>();
		// There are three cases. The hold may already have a tile. If not, and stock still has the
		// item, a new hold tile is made and the dragged tile goes back. If stock is emptied, the
		// dragged tile itself becomes the hold tile.
		if (shipSidAndGo.ContainsKey(sid))
		{
			// Example: stock 5, move 2 while the hold has a tile. The stock tile drops back
			// showing 3, and the hold tile shows the new hold total.
			if (Stock.instance.CheckMaterial(sid))
			{
				component.count = Stock.instance.GetStock(false)[sid];
				component.countLabel.text = Stock.instance.GetStock(false)[sid].ToString();
				draggedObject.GetComponent<ShipDragDropItem>().SetToContainer(stockDropContainer);
				shipGrid.repositionNow = true;
			}
			else
			{
				Destroy(stockSidAndGo[sid]);
				stockSidAndGo.Remove(sid);
				shipGrid.repositionNow = true;
			}
			ShipItem shipItem = shipSidAndGo[sid].GetComponent<ShipItem>();
			shipItem.count = SceneGameData.instance.shipSidAndCount[sid];
			shipItem.countLabel.text = SceneGameData.instance.shipSidAndCount[sid].ToString();
		}
		else if (Stock.instance.CheckMaterial(sid))
		{
			GameObject child = NGUITools.AddChild(shipGrid.gameObject, shipItemPrefab);
			child.tag = "ShipContainer";
			ShipItem shipItem = child.GetComponent<ShipItem>();
			shipItem.sid = sid;
			shipItem.count = SceneGameData.instance.shipSidAndCount[sid];
			shipSidAndGo.Add(sid, child);
			component.count = Stock.instance.GetStock(false)[sid];
			component.countLabel.text = Stock.instance.GetStock(false)[sid].ToString();
			draggedObject.GetComponent<ShipDragDropItem>().SetToContainer(stockDropContainer);
			shipGrid.repositionNow = true;
		}
		else
		{
			// The same GameObject is re-keyed from the stock map to the hold map and retagged, so
			// ReturnItem sends it to the ship container.
			stockSidAndGo.Remove(sid);
			shipSidAndGo.Add(sid, draggedObject);
			component.count = SceneGameData.instance.shipSidAndCount[sid];
			component.countLabel.text = SceneGameData.instance.shipSidAndCount[sid].ToString();
			draggedObject.tag = "ShipContainer";
		}
		if (aleartLabel.gameObject.activeInHierarchy)
			NGUITools.SetActive(aleartLabel.gameObject, false);
		stockScroll.enabled = stockGrid.GetChildList().Count > 6;
		shipScroll.enabled = shipGrid.GetChildList().Count > 6;
		shipCapacityLabel.text = Stock.instance.backPackValue + "/" + Stock.instance.backPackLimit;
	}

	/// <summary>
	/// Reverse transfer. The hold count is clamped at 0, while backPackValue is reduced by the full
	/// count.
	/// </summary>
	public void AddToStockFromShipHold(int sid, int count)
	{
		Stock.instance.Add(sid, count);
		QuestManager.instance.CheckAction("user", "unload", "765", count);
		QuestManager.instance.CheckAction("user", "unload", sid.ToString(), count);
		SceneGameData.instance.shipSidAndCount[sid] = Mathf.Max(0, SceneGameData.instance.shipSidAndCount[sid] - count);
		Stock.instance.backPackValue -= count;
		// If stock already has a tile and units remain in the hold, the dragged hold tile is
		// returned with its reduced count. Otherwise the hold tile is destroyed.
		if (stockSidAndGo.ContainsKey(sid))
		{
			ShipItem component = stockSidAndGo[sid].GetComponent<ShipItem>();
			if (SceneGameData.instance.shipSidAndCount[sid] > 0)
			{
				component.count = Stock.instance.GetStock(false)[sid];
				component.countLabel.text = Stock.instance.GetStock(false)[sid].ToString();
				draggedObject.GetComponent<ShipItem>().count = SceneGameData.instance.shipSidAndCount[sid];
				draggedObject.GetComponent<ShipItem>().countLabel.text = SceneGameData.instance.shipSidAndCount[sid].ToString();
				draggedObject.GetComponent<ShipDragDropItem>().SetToContainer(shipDropContainer);
				stockGrid.repositionNow = true;
			}
			else
			{
				Destroy(shipSidAndGo[sid]);
				shipSidAndGo.Remove(sid);
				component.count = Stock.instance.GetStock(false)[sid];
				component.countLabel.text = Stock.instance.GetStock(false)[sid].ToString();
				stockGrid.repositionNow = true;
			}
		}
		else
		{
			ShipItem component = draggedObject.GetComponent<ShipItem>();
			if (SceneGameData.instance.shipSidAndCount[sid] > 0)
			{
				GameObject child = NGUITools.AddChild(stockGrid.gameObject, shipItemPrefab);
				child.tag = "StockContainer";
				// An item whose storage entry has mtype 4 gets no stock tile outside the treasure
				// world, so the new tile is destroyed at once.
				if (GameData.instance.jsonData["storage"][sid.ToString()].Keys.Contains("mtype") && int.Parse(GameData.instance.jsonData["storage"][sid.ToString()]["mtype"].ToJson()) == 4 && WorldManager.instance.worldState != WorldState.TREASURE_WORLD)
				{
					Destroy(child);
				}
				else
				{
					ShipItem shipItem = child.GetComponent<ShipItem>();
					shipItem.sid = sid;
					shipItem.count = Stock.instance.GetStock(false)[sid];
					stockSidAndGo.Add(sid, child);
				}
				component.count = SceneGameData.instance.shipSidAndCount[sid];
				component.countLabel.text = SceneGameData.instance.shipSidAndCount[sid].ToString();
				draggedObject.GetComponent<ShipDragDropItem>().SetToContainer(shipDropContainer);
				stockGrid.repositionNow = true;
			}
			else if (GameData.instance.jsonData["storage"][sid.ToString()].Keys.Contains("mtype") && int.Parse(GameData.instance.jsonData["storage"][sid.ToString()]["mtype"].ToJson()) == 4 && WorldManager.instance.worldState != WorldState.TREASURE_WORLD)
			{
				Destroy(shipSidAndGo[sid]);
				shipSidAndGo.Remove(sid);
				stockGrid.repositionNow = true;
			}
			else
			{
				// The hold is emptied of a listable item, so the dragged tile itself moves to the
				// stock map, container and tag.
				shipSidAndGo.Remove(sid);
				stockSidAndGo.Add(sid, draggedObject);
				component.count = Stock.instance.GetStock(false)[sid];
				component.countLabel.text = Stock.instance.GetStock(false)[sid].ToString();
				draggedObject.GetComponent<ShipDragDropItem>().SetToContainer(stockDropContainer);
				draggedObject.tag = "StockContainer";
				stockGrid.repositionNow = true;
			}
		}
		NGUITools.SetActive(aleartLabel.gameObject, shipGrid.GetChildList().Count == 0);
		stockScroll.enabled = stockGrid.GetChildList().Count > 6;
		shipScroll.enabled = shipGrid.GetChildList().Count > 6;
		shipCapacityLabel.text = Stock.instance.backPackValue + "/" + Stock.instance.backPackLimit;
	}

	public void OpenUpgradeWindow()
	{
		SoundManager.Instance.PlaySingle("Click");
		_upgradeButton.GetComponent<TweenScale>().enabled = false;
		// Passes the "devel" data of the same storage entry that BackPack.RefreshCapacity reads,
		// flagged as a backpack upgrade.
		JsonData data = GameData.instance.jsonData["storage"][765.ToString()];
		Hashtable contentParams = new Hashtable
		{
			{
				"data",
				data["devel"]
			},
			{
				"isBackPack",
				true
			}
		};
		WindowManager.instance.AddWindowToQueue<BackPackUpgradeWindow>(WindowPriority.OverOtherWindows, contentParams);
	}

	public void OpenTravelWindow()
	{
		SoundManager.Instance.PlaySingle("Click");
		// Counted before closing, because CloseWindow persists _clickCount.
		++_clickCount;
		CloseWindow();
		// After closing, the camera centers on the scene's TotemChangeable, which is set as the
		// picked unit and clicked.
		TotemChangeable target = FindObjectOfType<TotemChangeable>();
		MonoSingleton<CameraScale>.Instance.cameraControl.CenterToGameObject(target.gameObject, true);
		RaycastThrow.Instance.pickedUnit = target.gameObject;
		target.Clicked();
	}

	/// <summary>
	/// Sends the dragged tile back to the container that matches its tag and repositions the other
	/// grid.
	/// </summary>
	public void ReturnItem()
	{
		if (draggedObject.tag == "ShipContainer")
		{
			draggedObject.GetComponent<ShipDragDropItem>().SetToContainer(shipDropContainer);
			stockGrid.repositionNow = true;
		}
		else
		{
			draggedObject.GetComponent<ShipDragDropItem>().SetToContainer(stockDropContainer);
			shipGrid.repositionNow = true;
		}
	}

	public void EnableCloseColliders()
	{
		foreach (Collider collider in closeColliders)
			collider.enabled = true;
	}

	public void CheckBackpackUpdate()
	{
		// From level 1 on, the upgrade button hides and the unload button moves to x 0. Below
		// level 1 the unload button sits at x 104 next to the upgrade button.
		if (SceneGameData.instance.backPackLevel >= 1)
		{
			NGUITools.SetActive(_upgradeButton, false);
			_unloadButton.transform.localPosition = new Vector2(0.0f, -312f);
		}
		else
		{
			NGUITools.SetActive(_upgradeButton, true);
			_unloadButton.transform.localPosition = new Vector2(104f, -312f);
		}
	}

	public override void OpenWindow(int id, Hashtable contentParams)
	{
		base.OpenWindow(id, contentParams);
		if (contentParams != null && contentParams.ContainsKey("needButtonShine"))
			Initialization((bool)contentParams["needButtonShine"]);
		else
			Initialization();
		shipTween.ResetToBeginning();
		stockTween.ResetToBeginning();
		shipTween.PlayForward();
		stockTween.PlayForward();
		CheckBackpackUpdate();
		Destroy(GetComponent<iTween>());
	}

	public override void CloseWindow(bool CascadeClose = false)
	{
		base.CloseWindow(CascadeClose);
		PrefsManager.SetObj(PrefsTypes.NeedShineCount, _clickCount);
		// Undoes Highlight: both grids get their usual sorting back, the glow hides and the saved
		// sort order is restored.
		if (highlightedStockItem != null)
		{
			stockGrid.sorting = UIGrid.Sorting.Alphabetic;
			shipGrid.sorting = shipGridSorting;
			highlightedStockItem.glowControl.IsVisible = false;
			highlightedStockItem.SortOrder = oldSortOrder;
			highlightedStockItem = null;
		}
		NGUITools.SetActive(greenArrows, false);
		foreach (Collider collider in closeColliders)
			collider.enabled = false;
	}

	public bool isEmptyHold()
	{
		// True when all hold counts sum to zero, which includes an empty hold map.
		return SceneGameData.instance.shipSidAndCount.Keys.Sum(key => SceneGameData.instance.shipSidAndCount[key]) == 0;
	}

	/// <summary>
	/// Highlights the tarSid tile on the side it must be dragged from: stock when loading, hold
	/// when unloading. Unloading also lights the unload button glow.
	/// </summary>
	public void OnHelp(int tarSid, bool loadToShip)
	{
		var source = !loadToShip ? shipSidAndGo : stockSidAndGo;
		foreach (var current in source)
		{
			var shipItem = current.Value.GetComponent<ShipItem>();
			if (shipItem == null || current.Key != tarSid)
				continue;
			StartCoroutine(Highlight(shipItem, loadToShip));
			break;
		}
		if (!loadToShip)
			NGUITools.SetActive(unloadButtonGlow, true);
	}

	public IEnumerator Highlight(ShipItem item, bool loadToship)
	{
		// After a short wait, the tile gets sort order 0, its grid is re-sorted with the custom
		// comparison, and the scroll view position resets.
		yield return new WaitForSeconds(0.01f);
		highlightedStockItem = item;
		oldSortOrder = highlightedStockItem.SortOrder;
		highlightedStockItem.SortOrder = 0;
		UIGrid currentGrid = loadToship ? stockGrid : shipGrid;
		currentGrid.sorting = UIGrid.Sorting.Custom;
		currentGrid.repositionNow = true;
		UIScrollView currentScroll = loadToship ? stockScroll : shipScroll;
		currentScroll.ResetPosition();
		highlightedStockItem.glowControl.IsVisible = true;
	}

	public void MoveAllToStock()
	{
		SoundManager.Instance.PlaySingle("Click");
		NGUITools.SetActive(unloadButtonGlow, false);
		// Copies the hold counts first, because AddToStockFromShipHold writes into shipSidAndCount
		// during the loop.
		var res = SceneGameData.instance.shipSidAndCount.GetDictionary(false).ToDictionary(item => item.Key, item => item.Value);
		foreach (var entry in res.Where(item => item.Value > 0))
		{
		    // Sets draggedObject to the hold tile that AddToStockFromShipHold acts on; TryGetValue
		    // leaves it null when the sid has no tile.
		    shipSidAndGo.TryGetValue(entry.Key, out draggedObject);
			AddToStockFromShipHold(entry.Key, entry.Value);
		}
	}
}
