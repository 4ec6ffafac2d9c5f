/*
 * Trades one material for another at the fixed rate read from the "exchange" entry of storage item
 * 3337, using only the first "from" and "to" pairs. Initialization works out how much can be
 * traded from current stock and enables the button only when at least one batch is affordable.
 * ExchangeButtonClick performs the trade and calls Initialization again to redraw the counts.
 * Other buttons close the window and may queue the pirate shop or a search for the needed item.
 */
using LitJson;
using System.Collections;
using System.Linq;
using UnityEngine;

public class PirateExchangeWindow : Window {
    [SerializeField] private UILabel _titleLocale;
    [SerializeField] private UILabel _needForExchangeLocale;
    [SerializeField] private UILabel _exchangeLocale;
    [SerializeField] private UILabel _exchange;
    [SerializeField] private Collider _exchangeButtonCollider;
    [SerializeField] private UIButton _exchangeButton;

    [SerializeField] private UI2DSprite needSprite;
    [SerializeField] private UI2DSprite receiveSprite;

    [SerializeField] private UILabel _needCount;
    [SerializeField] private UILabel _recieveCount;
	
    [SerializeField] private UILabel _needName;
    [SerializeField] private UILabel _recieveName;

    [SerializeField] private UIButton shopButton;
	[SerializeField] private UILabel titleShopButton;

    private int needSid;
    private int needCount;
    private int receiveSid;
    private int receiveCount;
    private int _mapUnit;
    private string _mapUnitSpriteName;
	
    private int tempNeed;
    private int tempReceive;

	private const string windowSid = "3337";
	
	protected override void Initialization() {
		JsonData storage = GameData.instance.jsonData["storage"];
		JsonData exchange = storage[windowSid]["exchange"];
		// Each side's first object holds one sid-to-amount pair: the key is the sid and its value
		// is the amount per batch.
		needSid = int.Parse(exchange["from"][0].Keys.First().ToString());
		receiveSid = int.Parse(exchange["to"][0].Keys.First().ToString());
		needCount = int.Parse(exchange["from"][0][needSid.ToString()].ToString());
		receiveCount = int.Parse(exchange["to"][0][receiveSid.ToString()].ToString());

        _titleLocale.text = Lang.localeDictionary["flash:1521734808763"];
        _needForExchangeLocale.text = Lang.localeDictionary["flash:1521734673177"];
        _exchangeLocale.text = Lang.localeDictionary["flash:1382952380010"];
		
		titleShopButton.text = Lang.localeDictionary["flash:1521734471364"];

        _needName.text = storage[needSid.ToString()]["title"].ToString();
        _recieveName.text = storage[receiveSid.ToString()]["title"].ToString();
		
        // Integer division rounds stock down to whole batches. With 25 in stock, needCount 10 and
        // receiveCount 3, tempNeed is 20 and tempReceive is 2 × 3 = 6. A needCount of 0 would
        // divide by zero.
        tempNeed = Stock.instance.GetMaterialCount(needSid) / needCount * needCount;
		tempReceive = tempNeed / needCount * receiveCount;

        _needCount.text = "x" + tempNeed;
        _recieveCount.text = "x" + tempReceive;

		// The button is enabled only when at least one full batch is in stock.
		if(!Stock.instance.CheckMaterial(needSid, needCount)) {
			SetActiveExchangeButton(false);
		} else {
			SetActiveExchangeButton(true);
		}
		
		needSprite.sprite2D = SpriteManager.instance.GetSprite(needSid.ToString());
		receiveSprite.sprite2D = SpriteManager.instance.GetSprite(receiveSid.ToString());
	}

    public override void OpenWindow(int id, Hashtable contentParams) {
        base.OpenWindow(id, null);
		
        Initialization();

        iTween.ScaleFrom(gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.5f));
    }

    public override void CloseWindow(bool CascadeClose = false) {
        Stock.OnStockUpdate -= Initialization;
        base.CloseWindow(CascadeClose);
    }

    public void ExchangeButtonClick() {
        // Nothing happens unless a full batch is in stock. The reward animation is spawned before
        // stock changes, and the whole-batch amounts computed by the last Initialization are
        // traded.
        if (!Stock.instance.CheckMaterial(needSid, needCount)) return;
		QuestManager.instance.CheckAction("eventshop", "exchange", "3329", 1);
		UITreasure uitmp = UITreasure.CreateSpawner(receiveSprite.transform.position);
		uitmp.GenerateTreasure<UIDropItem>(receiveSid, tempReceive);
		Stock.instance.Take(needSid, tempNeed);
		Stock.instance.Add(receiveSid, tempReceive);
		
		// Recomputes the counts and the button state from the new stock.
		Initialization();
    }

    private void SetActiveExchangeButton(bool IsActive) {
        if (IsActive) {
            _exchangeButtonCollider.enabled = true;
            _exchangeButton.SetState(UIButtonColor.State.Normal, true);
        } else {
            _exchangeButtonCollider.enabled = false;
            _exchangeButton.SetState(UIButtonColor.State.Disabled, true);
        }
    }

    private void OpenPirateShop() {
        CloseWindow();
    }

	public void ToPirateShop() {
		WindowManager.instance.AddWindowToQueue<PirateShopWindow>();
		CloseWindow();
	}

	/// <summary>
	/// Closes the window, plays a click and passes the needed sid to Helper.ItemDoubleHelp.
	/// </summary>
	public void Search() {
		CloseWindow();
		SoundManager.Instance.PlaySingle("Click");
		Helper.ItemDoubleHelp(needSid.ToString());
	}
}
