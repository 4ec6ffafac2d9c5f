/*
 * Shows one barter offer: a box that trades an amount of one stock material for an amount of
 * another, once. Initialization reads the offer from game data, keeps the price label white or red
 * as stock changes through Stock.OnStockUpdate, and switches to the empty box once sold. A press
 * shows a tooltip for the received item. BuyClick either confirms the trade through OnConfirmBuy
 * or closes the window and opens a purchase for the missing material.
 */
using System.Collections;
using UnityEngine;

public class BarterItem : MonoBehaviour
{
	[SerializeField]
	private GameObject fullBoxGO;

	[SerializeField]
	private GameObject emptyBoxGO;

	[SerializeField]
	private UILabel itemsCountLabel;

	[SerializeField]
	private UILabel priceCountLabel;

	[SerializeField]
	private UILabel soldLocaleLabel;

	[SerializeField]
	private UI2DSprite itemsSprite;

	[SerializeField]
	private UI2DSprite rewardSprite;

	private LitJson.JsonData barterData;

	private string _itemId;

	private int rewardSid;

	private int sid;

	private int count;

	private int price;

	private bool _isSold;

	private bool _isEnought;

	private bool _isPressed;

	/// <summary>
	/// Reads from "offers" when isQuestCompleted is true, else from "quest_offers". Only the first
	/// key of outs and of items is used: outs gives sid and the count received, and items gives
	/// rewardSid and the price paid.
	/// </summary>
	public void Initialization(string itemId, bool isSold, bool isQuestCompleted)
	{
		soldLocaleLabel.text = Lang.localeDictionary["flash:1494845100993"];
		barterData = GameData.instance.jsonData["barter"][isQuestCompleted ? "offers" : "quest_offers"][itemId];
		_itemId = itemId;
		_isSold = isSold;
		string key = System.Linq.Enumerable.First<string>(barterData["outs"].Keys);
		string key2 = System.Linq.Enumerable.First<string>(barterData["items"].Keys);
		sid = int.Parse(key);
		count = int.Parse(barterData["outs"][key].ToString());
		rewardSid = int.Parse(key2);
		price = int.Parse(barterData["items"][key2].ToString());
		itemsSprite.sprite2D = SpriteManager.instance.GetSprite(key);
		rewardSprite.sprite2D = SpriteManager.instance.GetSprite(key2);
		// The check is count >= price, so holding exactly the price allows the trade.
		_isEnought = Stock.instance.GetMaterialCount(rewardSid) >= price;
		itemsCountLabel.text = "x" + count;
		priceCountLabel.color = (_isEnought ? Color.white : Color.red);
		Stock.OnStockUpdate += OnStockUpdate;
		priceCountLabel.text = price.ToString();
		SetItemSold(_isSold);
	}

	private void OnStockUpdate()
	{
		_isEnought = Stock.instance.GetMaterialCount(rewardSid) >= price;
		priceCountLabel.color = (_isEnought ? Color.white : Color.red);
		priceCountLabel.text = price.ToString();
	}

	private void SetItemSold(bool isSold)
	{
		fullBoxGO.SetActive(!isSold);
		emptyBoxGO.SetActive(isSold);
		_isSold = isSold;
	}

	/// <summary>
	/// Sold boxes ignore presses. Currency sids use the shorter tooltip call, and other sids pass
	/// two extra arguments.
	/// </summary>
	public void OnPress(bool isDown)
	{
		if (_isSold)
		{
			return;
		}
		if (isDown)
		{
			_isPressed = true;
			ToolTipManager.instance.showTime = 60f;
			if (Stock.IsCurrency(sid))
			{
				ToolTipManager.instance.ShowToolTipBySidAuto(base.transform.parent.parent.gameObject, base.gameObject, sid.ToString(), Vector2.one, new Vector2(0f, 150f));
			}
			else
			{
				ToolTipManager.instance.ShowToolTipBySidAuto(base.transform.parent.parent.gameObject, base.gameObject, sid.ToString(), Vector2.one, new Vector2(0f, 150f), true, 24);
			}
			StopCoroutine("ClickWait");
			StartCoroutine("ClickWait");
		}
		else
		{
			_isPressed = false;
		}
	}

	private IEnumerator ClickWait()
	{
		yield return new WaitForSeconds(0.1f);
	}

	/// <summary>
	/// With enough stock, the confirm window calls OnConfirmBuy. Otherwise the barter window closes
	/// and a purchase flow for rewardSid opens.
	/// </summary>
	private void BuyClick()
	{
		if (!_isSold)
		{
			SoundManager.Instance.PlaySingle("Click");
			if (_isEnought)
			{
				WindowManager.instance.helper.OpenConfirmWindow(OnConfirmBuy, rewardSid, price);
			}
			else
			{
				WindowManager.instance.GetWindow<BarterWindow>().CloseWindow();
				WindowManager.instance.helper.OpenSimpleAndPurchaseWindows(rewardSid);
			}
		}
	}

	/// <summary>
	/// Take runs first, and a false result returns early, so nothing is added, saved or marked sold
	/// unless the price was taken.
	/// </summary>
	public void OnConfirmBuy()
	{
		StatData statData = new StatData();
		statData.StatType = StatisticType.objects;
		statData.Controller = "barter";
		statData.Action = "exchange";
		statData.CountStat = count;
		statData.Sid = sid.ToString();
		if (!Stock.instance.Take(rewardSid, price, statData))
		{
			return;
		}
		Stock.instance.Add(sid, count);
		QuestManager.instance.CheckAction("barter", "exchange", sid.ToString(), count);
		SetItemSold(true);
		UITreasure treasure = UITreasure.CreateSpawner(fullBoxGO.transform.position);
		treasure.GenerateTreasure<UIDropItem>(sid, count);
		BarterManager.instance.SaveSoldItem(_itemId);
	}

	/// <summary>
	/// Removes the static stock handler added in Initialization, so a destroyed card is no longer
	/// called.
	/// </summary>
	private void OnDestroy()
	{
		Stock.OnStockUpdate -= OnStockUpdate;
	}
}
