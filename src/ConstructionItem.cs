/*
 * Shows one required construction material as a have/need counter with buy and search buttons, and
 * keeps it current by listening to Stock.OnStockUpdate from Initialization until a confirmed
 * purchase or destruction. Initialization must run first, because it caches the sid, the needed
 * count and the per-unit gem price that UpdateItemCount, GetGemsPrice and the buy flow all read.
 * Buying runs BuyMaterials, then a confirm window, then ConfirmedBuy. A short press opens a
 * tooltip and, if released within 0.1 seconds, Search.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ConstructionItem : MonoBehaviour
{
	[SerializeField] private GameObject buyButton;
	[SerializeField] private GameObject searchButton;

	[SerializeField] private UILabel buyPriceLabel;
	[SerializeField] private UI2DSprite itemSprite;
	[SerializeField] private UILabel haveNeedCountLabel;
	[SerializeField] private UILabel itemNameLabel;
	[SerializeField] private UILabel buyButtonLabel;

	public void Initialization(int sid, int count)
	{
		_itemSid = sid;
		_needCount = count;
		var data = GameData.instance.jsonData["storage"][_itemSid.ToString()];
		// The price is the first element of the item's "price" array. Items without one get 0,
		// which later hides the buy button and makes GetGemsPrice return null.
		_buyPrice = data.Keys.Contains("price") ? int.Parse(data["price"][0].ToString()) : 0;

		buyButtonLabel.text = Lang.localeDictionary["flash:1382952379751"];
		itemNameLabel.text = GameData.instance.jsonData["storage"]
			[_itemSid.ToString()]["title"].ToString();
		itemSprite.sprite2D = SpriteManager.instance.GetSprite(_itemSid.ToString());

		UpdateItemCount();

		// The handler is subscribed after the first manual refresh; OnDestroy and ConfirmedBuy
		// remove it.
		Stock.OnStockUpdate += UpdateItemCount;
	}

	private void UpdateItemCount()
	{
		_haveCount = Stock.instance.GetMaterialCount(_itemSid);
		_isEnough = _haveCount >= _needCount;
		// Example: need 5 and have 2 shows "2/5" and, with a unit price of 3, a buy price of (5 -
		// 2) * 3 = 9.
		haveNeedCountLabel.text = string.Format("{0}/{1}", _haveCount, _needCount);

		ChangeButtonState();

		if (_haveCount >= _needCount)
			haveNeedCountLabel.color = new Color32(250, 248, 215, 255);
		else
			buyPriceLabel.text = ((_needCount - _haveCount) * _buyPrice).ToString();
	}


	private void ChangeButtonState()
	{
		// Currency items hide both buttons; for other items only the buy button is toggled and the
		// search button keeps its prefab state.
		if (Stock.IsCurrency(_itemSid))
		{
			NGUITools.SetActive(buyButton, false);
			NGUITools.SetActive(searchButton, false);
		}
		else
		{
			var state = !_isEnough && _buyPrice > 0;
			NGUITools.SetActive(buyButton, state);
		}

		haveNeedCountLabel.color = _isEnough ? new Color32(250, 248, 215, 255) : new Color32(238, 85, 55, 255);
	}

	public KeyValuePair<int, int> GetInsufficientResource()
	{
		// The shortage is clamped at zero, so having 7 of 5 reports (sid, 0) rather than a
		// negative number.
		int presentCount = Mathf.Max(0, _needCount - _haveCount);
		return new KeyValuePair<int, int>(_itemSid, presentCount);
	}

	/// <summary>
	/// Returns 0 when nothing is missing, null when the item is missing but has no gem price, and
	/// otherwise the gem cost of the shortage.
	/// </summary>
	public int? GetGemsPrice()
	{
		if (_haveCount >= _needCount)
			return 0;
		if (_buyPrice <= 0)
			return null;
		return (_needCount - _haveCount) * _buyPrice;
	}

	public void BuyMaterials()
	{
		SoundManager.Instance.PlaySingle("Click");
		var premiumCost = (_needCount - _haveCount) * _buyPrice;

		// Too few gems opens the gem purchase flow instead of the confirmation; the confirm window
		// calls ConfirmedBuy with this cost.
		if (Stock.instance.GetMaterialCount(Sid.Gem) < premiumCost)
			WindowManager.instance.helper.OpenSimpleAndPurchaseWindows(Sid.Gem, WindowPriority.Count);
		else
			WindowManager.instance.helper.OpenConfirmWindow(ConfirmedBuy, Sid.Gem, premiumCost);
	}

	public void ConfirmedBuy()
	{
		// The shortage is recomputed from current stock rather than the cached _haveCount, because
		// stock may have changed while the confirm window was open.
		var statData = new StatData
		{
			StatType = StatisticType.objects,
			Controller = "stock",
			Action = "buy",
			CountStat = _needCount - Stock.instance.GetMaterialCount(_itemSid),
			Sid = _itemSid.ToString()
		};

		// Gems are taken before the item is added. After Add the stock count equals _needCount, so
		// any shortage read later would be zero.
		Stock.instance.Take(Sid.Gem, _buyPrice*(_needCount - Stock.instance.GetMaterialCount(_itemSid)), statData);
		Stock.instance.Add(_itemSid, _needCount - Stock.instance.GetMaterialCount(_itemSid));

		haveNeedCountLabel.color = Color.white;
		haveNeedCountLabel.text = Stock.instance.GetMaterialCount(_itemSid) + "/" + _needCount;
		NGUITools.SetActive(buyButton, false);

		// Unsubscribing keeps later stock updates from recoloring the label that was just set to
		// white.
		Stock.OnStockUpdate -= UpdateItemCount;
	}

	private void OnPress(bool isDown)
	{
		if (isDown)
		{
			_isPressed = true;
			ToolTipManager.instance.showTime = 60f;

			if (Stock.IsCurrency(_itemSid))
				ToolTipManager.instance.ShowToolTipBySidAuto(transform.parent.parent.gameObject, gameObject, _itemSid.ToString(), Vector2.one, new Vector2(0, 10));
			else
				ToolTipManager.instance.ShowToolTipBySidAuto(transform.parent.parent.gameObject, gameObject, _itemSid.ToString(), new Vector2(1f, 0.3f), new Vector2(0, 10), true, Constants.SideArrowShowingMode.TOP_RIGHT);

			// The coroutine is restarted by string name because StopCoroutine(string) only stops
			// coroutines that were started by name.
			StopCoroutine("ClickWait");
			StartCoroutine("ClickWait");
		}
		else
			_isPressed = false;
	}

	private IEnumerator ClickWait()
	{
		yield return new WaitForSeconds(0.1f);
		// A release within 0.1 seconds of the press counts as a tap and opens Search; a longer
		// hold leaves only the tooltip.
		if (!_isPressed)
			Search();
	}

	public void Search()
	{
		SoundManager.Instance.PlaySingle("Click");
		if (itemSprite.sprite2D.name == "composite_key")
		{
			var nicole = UnitsManager.instance.FindBySid(3381);
			if (nicole != null)
				nicole.OnHelp(false);
			GetComponentInParent<OpenZoneWindow>().CloseWithSound();
		}

		// For this sid, Search helps with unit 3517 if it is on the map and otherwise opens the
		// shop for it. It then skips the currency and item-help branches.
		if (_itemSid == 3519)
		{
			var generator = UnitsManager.instance.FindBySid(3517);
			if (generator != null)
				generator.OnHelp(true);
			else
				Helper.GoToShop("3517");

			WindowManager.instance.ClearQueue();
			return;
		}

		if (Stock.IsCurrency(_itemSid))
			WindowManager.instance.helper.OpenPurchaseWindow(_itemSid, WindowPriority.OverOtherWindows, null);
		else
			Helper.ItemDoubleHelp(_itemSid.ToString());
	}


	void OnDestroy()
	{
		Stock.OnStockUpdate -= UpdateItemCount;
	}

	private int _needCount;
	private int _haveCount;
	private int _buyPrice;
	private int _itemSid;

	private bool _isPressed;
	private bool _isEnough;
}
