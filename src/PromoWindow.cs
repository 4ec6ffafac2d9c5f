/*
 * Shows one promotional offer with its reward items, a countdown and a store purchase button, plus
 * a scrollable strip of every still-running, unbought offer. OpenWindow parses the parameters and
 * calls Initialization, which builds the offer view through GenerateWindow and the strip through
 * GenerateSalesGrid. UpdateWindow later swaps the shown offer without rebuilding the strip. The
 * shown offer's id lives in _saleId, which the strip uses to enlarge the matching entry.
 * PrevNextPromo steps through tempSales to change it. Price lookup and buying go through a
 * PromoWindowIAP instance fed by UpdateData.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CustomLogger;
using IAPSystem;
using IAPSystem.IapTypes;
using LitJson;
using TimeExtensions;
using UnityEngine;

[IAP]
public class PromoWindow : Window
{
	
	#region Scroll vars 
    [SerializeField] private GameObject leftArrow;
    [SerializeField] private GameObject rightArrow;
    [SerializeField] private UIPanel scrollPanel;
    [SerializeField] private UIScrollView salesScroll;
    #endregion
    
    #region Sales window
    [SerializeField] private UIGrid itemsGrid;
    [SerializeField] private UIGrid salesGrid;
	[SerializeField] private UIButton buyButton;
	[SerializeField] private UILabel leftTimeLabel;
	[SerializeField] private UILabel titleLabel;
	[SerializeField] private UILabel descriptionLabel;
	[SerializeField] private UILabel timeLabel;
	[SerializeField] private UILabel buyButtonLabel;
	[SerializeField] private UISprite saleGridBackground;
	[SerializeField] private UISprite actionBacking;
	[SerializeField] private GameObject closeButton;
	
	[SerializeField] private GameObject saleScrollPrefab;
	[SerializeField] private GameObject itemsPrefab;
	
	/// <summary>
	/// Created anew on each opening. GenerateWindow refreshes its price and id before the price
	/// label is read.
	/// </summary>
	private PromoWindowIAP _iap;
	#endregion

	/// <summary>
	/// Node in tempSales for the shown offer's entry. PrevNextPromo moves it with wrap-around.
	/// </summary>
	private LinkedListNode<GameObject> _curTemp;
	private GameObject _currentSale;

	[HideInInspector] public bool canOpenScale = false;

	/// <summary>
	/// Copy of _salesList as a linked list. GenerateSalesGrid rebuilds it and CloseWindow empties
	/// it.
	/// </summary>
	public LinkedList<GameObject> tempSales = new LinkedList<GameObject>();
	private readonly List<GameObject> _salesList = new List<GameObject>();

	private string _saleId;
	private string _price;
	/// <summary>
	/// Seconds until the shown offer ends. Tick lowers it by one per timer tick.
	/// </summary>
	private int _leftTime;
	
	/// <summary>
	/// Most strip entries shown at once before arrows and scrolling are needed.
	/// </summary>
	private const int _maxItemsCount = 5;

	private void Initialization (string saleId, ActionType actionType)
	{
		_iap = new PromoWindowIAP();
		canOpenScale = true;
		
		_saleId = saleId;
		GenerateWindow();
		GenerateSalesGrid();
	}

	private void GenerateWindow()
	{
		// Unsubscribing first keeps Tick from being attached twice when UpdateWindow rebuilds the
		// view for another offer. A double subscription would make the countdown drop two seconds
		// per tick.
		Timer.OnTick -= Tick;
		
		JsonData jsonAction = GameData.instance.jsonData["actions"][_saleId];
		// The price comes from the Android entry and is later mapped to a store product by
		// PromoWindowIAP.GetIapType, so it must be one of the values that method accepts.
		_price = jsonAction["price"]["Android"].ToString();
		
		_iap.UpdateData(_price, _saleId);

		if (SalesManager.Instance._actionsArchive.ContainsKey(_saleId))
		{
			// Remaining time is the start time plus the duration converted from hours to seconds,
			// minus now. A start of 1000, a duration of 2 hours and a current time of 5000 give
			// 1000 + 7200 - 5000 = 3200 seconds.
			_leftTime = SalesManager.Instance._actionsArchive[_saleId].startTime + int.Parse(jsonAction["duration"].ToString()).HoursToSeconds() - UnixTime.instance.GetNowTime();
		}

		leftTimeLabel.text = TimeConverter.timeToDaysWithHours(_leftTime);
		// A remaining time of zero or less leaves the buy button disabled from the start.
		buyButton.isEnabled = _leftTime > 0;
		
		titleLabel.text = Lang.localeDictionary["flash:1382952379793"];
		descriptionLabel.text = Lang.localeDictionary["flash:1393581986914"];
		timeLabel.text = Lang.localeDictionary["flash:1393581955601"];
		
		buyButtonLabel.text = _iap.GetPriceText();
		
		// Reward item ids mapped to amounts. Extras are the bonus rewards from the optional extra
		// object.
		Dictionary<int, int> itemsDict = new Dictionary<int, int>();
		Dictionary<int, int> extraDict = new Dictionary<int, int>();

		if (jsonAction.Keys.Contains("items"))
		{
			foreach (string key in jsonAction["items"].Keys)
			{
				itemsDict.Add(int.Parse(key), int.Parse(jsonAction["items"][key].ToString()));
			}
		}

		if (jsonAction.Keys.Contains("extra"))
		{
			foreach (string key in jsonAction["extra"].Keys)
			{
				extraDict.Add(int.Parse(key), int.Parse(jsonAction["extra"][key].ToString()));
			}
		}

		foreach (var item in itemsDict)
		{
			// Each widget is registered in objectsToClear so ClearObjects can remove it when the
			// window closes or switches offer.
			GameObject itemGO = NGUITools.AddChild(itemsGrid.gameObject, itemsPrefab);
			objectsToClear.Add(itemGO);
			itemGO.GetComponent<UIPromoItem>().Initialize(item.Key.ToString(), item.Value, false);
		}

		foreach (var extra in extraDict)
		{
			GameObject itemGO = NGUITools.AddChild(itemsGrid.gameObject, itemsPrefab);
			objectsToClear.Add(itemGO);
			// The last argument marks the widget as an extra rather than a regular item.
			itemGO.GetComponent<UIPromoItem>().Initialize(extra.Key.ToString(), extra.Value, true);
		}

		// Backing width and close-button position follow the total widget count. Zero falls into
		// the default case along with four and more, which uses the widest backing of 786.
		switch (itemsDict.Count + extraDict.Count)
		{
			case 1:
				actionBacking.SetDimensions(395, (int) actionBacking.localSize.y);
				itemsGrid.transform.localPosition = new Vector2(0f, 10f);
				closeButton.transform.localPosition = new Vector2(181f, 482f);
				break;
			case 2:
				actionBacking.SetDimensions(465, (int) actionBacking.localSize.y);
				itemsGrid.transform.localPosition = new Vector2(-10f, 10f);
				closeButton.transform.localPosition = new Vector2(215f, 482f);
				break;
			case 3:
				actionBacking.SetDimensions(625, (int) actionBacking.localSize.y);
				itemsGrid.transform.localPosition = new Vector2(-10f, 10f);
				closeButton.transform.localPosition = new Vector2(291f, 482f);
				break;
			default:
				actionBacking.SetDimensions(786, (int) actionBacking.localSize.y);
				itemsGrid.transform.localPosition = new Vector2(-10f, 10f);
				closeButton.transform.localPosition = new Vector2(380f, 482f);
				break;
		}

		// Refits the backing's collider to the dimensions just set.
		NGUITools.UpdateWidgetCollider(actionBacking.gameObject);
		
		itemsGrid.Reposition();
		itemsGrid.repositionNow = true;

		// The countdown starts only after the labels and button hold the new offer's values.
		Timer.OnTick += Tick;
	}

	public void UpdateWindow(string saleId, ActionType actionType)
	{
		// Removes the previous offer's item widgets before GenerateWindow adds new ones.
		ClearObjects();

		gameObject.transform.localScale = Vector3.one;
		// Sets canOpenScale once the 0.7-second span used by the opening scale animation has
		// passed.
		Invoke("ScaleComplete", 0.7f);
		
		// This call must run before _saleId changes, because it shrinks the old offer's strip
		// entry back to normal size. The second call then enlarges the new offer's entry to 1.2.
		SwitchSaleAction(false);
		
		_saleId = saleId;

		SwitchSaleAction();
		
		GenerateWindow();
	}

	/// <summary>
	/// Tweens every strip entry whose sid equals _saleId: to 1.2 when isSwitch is true, back to 1
	/// otherwise.
	/// </summary>
	private void SwitchSaleAction(bool isSwitch = true)
	{
		foreach (GameObject go in (from sale in _salesList
		                          select new
		                          {
			                          sale,
			                          saleItem = sale.GetComponent<SaleScrollItem>(),
		                          }
		into a
		                          where a.saleItem.sid == _saleId
		                          select a.sale))
		{
			iTween.ScaleTo(go, isSwitch ? new Vector3(1.2f, 1.2f, 1f) : new Vector3(1f, 1f, 1f), 0.5f);
		}
	}

	private void ScaleComplete()
	{
		canOpenScale = true;
	}

	private void GenerateSalesGrid()
	{
		StartCoroutine(GridReposition());
		
		// The index is shared across both loops and counts skipped offers too. If the second
		// unique offer is bought, the third still gets 2.
		var i = 0;
		foreach (KeyValuePair<string, SalesItem> sale in SalesManager.Instance.actionsUnique)
		{
			InitNewScrollItem(sale, i);
			i++;
		}

		foreach (KeyValuePair<string, SalesItem> sale in SalesManager.Instance.actionsPromo)
		{
			InitNewScrollItem(sale, i);
			i++;
		}
		
		// Sorts through the helper's custom reverse sort, then repositions a second time once all
		// entries exist.
		salesGrid.onCustomSort = Helper.SortUIGridReverse;
		salesGrid.sorting = UIGrid.Sorting.Custom;
		SetScrollView();
		StartCoroutine(GridReposition());
		
		// Walks the list to find the node for the shown offer; PrevNextPromo starts from it.
		tempSales = new LinkedList<GameObject>(_salesList);
		_curTemp = tempSales.First;
		for (var j = 0; j < tempSales.Count; j++)
		{
			if (_curTemp.Value.GetComponent<SaleScrollItem>().sid == _saleId)
			{
				break;
			}
			_curTemp = _curTemp.Next;
		}
	}

	private void InitNewScrollItem(KeyValuePair<string, SalesItem> sale, int numberInScroll)
	{
		// Bought or expired offers get no strip entry.
		if (sale.Value.buyed)
			return;
		
		int totalTime = int.Parse(GameData.instance.jsonData[sale.Value.type][sale.Key]["duration"].ToString());
		// Offers are keyed by sid, an underscore and the type. A start of 1000 with a 1-hour
		// duration expires at 4600, so at time 5000 the left time is -400 and the offer is
		// skipped. A left time of exactly zero still gets an entry.
		var saleLeftTime = SalesManager.Instance._offers[sale.Key + "_" + sale.Value.type].startTime + totalTime * 3600 - UnixTime.instance.GetNowTime();
		if (saleLeftTime < 0)
			return;
		
		var itemGO = NGUITools.AddChild(salesGrid.gameObject, saleScrollPrefab);
		_salesList.Add(itemGO);
		var saleItem = itemGO.GetComponent<SaleScrollItem>();
		saleItem.Initialize(sale.Key, sale.Value.type);
		saleItem.DisableShining();
		saleItem.numberInScroll = numberInScroll;

		// The shown offer's entry flashes and is enlarged, matching what SwitchSaleAction does
		// later.
		if (saleItem.sid == _saleId)
		{
			saleItem.MakeShine();
			iTween.ScaleTo(itemGO, new Vector3(1.2f, 1.2f, 1f), 0.5f);
		}

		var jsonSale = GameData.instance.jsonData[sale.Value.type][sale.Value.sid];
		// An optional non-empty order value becomes the entry's SortOrder.
		if (jsonSale.Keys.Contains("order") && !string.IsNullOrEmpty(jsonSale["order"].ToString()))
		{
			var number = int.Parse(jsonSale["order"].ToString());
			saleItem.SortOrder = number;
		}
	}

	private void SetScrollView()
	{
		// Only the width of the clip region changes; its position and height are kept.
		var x = scrollPanel.baseClipRegion.x;
		var y = scrollPanel.baseClipRegion.y;
		var z = scrollPanel.baseClipRegion.w;
		
		if (_salesList.Count > _maxItemsCount)
		{
			NGUITools.SetActive(leftArrow, true);
			NGUITools.SetActive(rightArrow, true);
			// With more than five entries, the arrows appear and the clip shows exactly five
			// cells.
			scrollPanel.baseClipRegion = new Vector4(x, y, salesGrid.cellWidth * _maxItemsCount, z);
		}
		else
		{
			saleGridBackground.SetDimensions(120 * _salesList.Count, 120);
			NGUITools.SetActive(leftArrow, false);
			NGUITools.SetActive(rightArrow, false);
			
			// Otherwise the clip fits every entry plus 30 units, so three entries with a cell
			// width of 120 give 390. The background is 120 wide per entry.
			scrollPanel.baseClipRegion = new Vector4(x, y, salesGrid.cellWidth * _salesList.Count + 30f, z);
		}
		StartCoroutine(LazyScrollUpdate());
	}

	/// <summary>
	/// Moves the selection through tempSales with wrap-around and opens that offer by simulating a
	/// click on its entry. A direction of -1 steps to the next node; any other value steps to the
	/// previous one. Does nothing with one entry or none.
	/// </summary>
	public void PrevNextPromo(int direction)
	{
		if (_salesList.Count <= 1)
		{
			return;
		}
		if (direction == -1)
		{
			_curTemp = _curTemp.Next ?? tempSales.First;
		}
		else
		{
			_curTemp = _curTemp.Previous ?? tempSales.Last;
		}
		_currentSale = _curTemp.Value;
			
		_currentSale.GetComponent<SaleScrollItem>().OnClick();
	}
	
	/// <summary>
	/// Resets the scroll position at once and four more times at 0.1-second intervals, so layout
	/// changes within about 0.4 seconds are still covered.
	/// </summary>
	private IEnumerator LazyScrollUpdate()
	{
		salesScroll.ResetPosition();
		for (var i = 0; i <= 3; i++)
		{
			yield return new WaitForSeconds(0.1f);
			salesScroll.ResetPosition();
		}
	}

	public override IEnumerator GridReposition()
	{
		salesGrid.Reposition();
		// Waiting for the end of the frame lets the grid finish its layout before the scroll view
		// recomputes its bounds.
		yield return new WaitForEndOfFrame();
		salesScroll.ResetPosition();
	}

	private void Tick()
	{
		// At zero the label shows the expiry text, buying is disabled and Tick unsubscribes
		// itself.
		if (_leftTime > 0)
		{
			_leftTime--;
			leftTimeLabel.text = TimeConverter.timeToDaysWithHours(_leftTime);
		}
		else
		{
			leftTimeLabel.text = Lang.localeDictionary["flash:1482152354746"];
			buyButton.isEnabled = false;
			Timer.OnTick -= Tick;
		}
	}

	public void BuyAction()
	{
		_iap.BuyIapWithReward();
	}
	
	public override void OpenWindow (int id, Hashtable contentParams)
	{
		base.OpenWindow(id, null);
		// contentParams must hold saleId and an actionType whose string names an ActionType
		// member, otherwise Enum.Parse throws.
		Initialization(contentParams["saleId"] as string, (ActionType) Enum.Parse(typeof (ActionType), contentParams["actionType"].ToString()));
		// Grows the window from zero scale over 0.7 seconds.
		iTween.ScaleFrom(gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.7f));
	}

	public override void CloseWindow(bool CascadeClose = false)
	{
		base.CloseWindow(CascadeClose);
		// Detaching Tick, clearing item widgets and destroying strip entries leaves nothing behind
		// for the next OpenWindow, which rebuilds everything.
		Timer.OnTick -= Tick;
		gameObject.transform.localScale = Vector3.one;
		ClearObjects();
		ClearSalesItems();
		tempSales.Clear();
	}

	private void ClearSalesItems()
	{
		foreach (GameObject go in _salesList)
		{
			Destroy(go);
		}
		_salesList.Clear();
	}
}

/// <summary>
/// Store-purchase adapter for one promo offer. UpdateData must supply the price and id before any
/// other call.
/// </summary>
public class PromoWindowIAP : IAPSystem.IIapItem, IAPSystem.IIapBonus
{
    private string _price;
	private string _saleId;
    
    public void UpdateData (string price, string saleId)
    {
        _price = price;
		_saleId = saleId;
    }

    public string GetPriceText()
    {
        return IAPNative.Instance.GetProductLocalizedPriceString(GetIapType().IapName);
    }

    /// <summary>
    /// Maps the price string to a store product. Only 1, 2, 3, 5, 10, 15 and 20 are accepted; any
    /// other value, null included, throws ArgumentOutOfRangeException.
    /// </summary>
    public IapType GetIapType ()
    {
        IapType iapType = new IapType();
	    switch (_price)
	    {
		    case "1":
			    iapType = IapActionsTypes.Actions1;
			    break;
		    case "2":
			    iapType = IapActionsTypes.Actions2;
			    break;
		    case "3":
			    iapType = IapActionsTypes.Actions3;
			    break;
		    case "5":
			    iapType = IapActionsTypes.Actions5;
			    break;
		    case "10":
			    iapType = IapActionsTypes.Actions10;
			    break;
		    case "15":
			    iapType = IapActionsTypes.Actions15;
			    break;
		    case "20":
			    iapType = IapActionsTypes.Actions20;
			    break;
		    default:
			    throw new ArgumentOutOfRangeException("Данная цена отсутствует. Эту ошибку надо исправить.");
	    }
	    return iapType;
    }
    
    public string GetPath()
    {
        // JSON path to the offer's reward items, such as actions/42/items for id 42.
        var path = "actions/" + _saleId + "/items";
        return path;
    }

    public string GetSidPath()
    {
        var sidPath = "actions/" + _saleId;
        return sidPath;
    }

	public string GetSid()
	{
		return _saleId;
	}

	public bool IsBonusLvlNow ()
    {
        // True when the offer's JSON has an extra entry, the bonus rewards that GenerateWindow
        // shows.
        var jsonBonus = App.GetTokenData(GameData.instance.jsonData, GetSidPath() + "/extra");
        return jsonBonus != null;
    }

    public void BuyIapWithReward ()
    {
        SoundManager.Instance.PlaySingle("Click");
        
        // The product name comes from GetIapType, so an unknown price throws here before TryBuy
        // runs.
        IAPNative.Instance.TryBuy(GetIapType().IapName, this);
    }

	/// <summary>
	/// Writes the id, both JSON paths, the product name and the bonus flag to the debug log. Like
	/// GetIapType, it throws for an unknown price.
	/// </summary>
	public void CreateUnitTest()
	{
		DebugLogger.Log(this, "Action ID: " + _saleId, LogColor.red);
		DebugLogger.Log(this, "SidPath: " + GetSidPath(), LogColor.blue);
		DebugLogger.Log(this, "Path: " + GetPath(), LogColor.cyan);
		DebugLogger.Log(this, GetIapType().IapName + " - IapType of Action with price: " + _price, LogColor.green);
		DebugLogger.Log(this, "Contains bonus? " + IsBonusLvlNow(), LogColor.purple);
	}
}
