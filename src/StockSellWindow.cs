/*
 * A popup for selling some amount of one stock item for coins. OpenWindow reads sid, count and the
 * StockItem it came from, and Initialization looks up the unit cost and title in the "storage"
 * game data and fills the labels. The four step buttons move items between the sell and keep
 * counters and refresh the total price after each press. SellFromStock credits the coins, removes
 * the items, reports quest actions, closes the window, spawns a drop effect and asks the
 * StockWindow to refresh its grid. The counters are stored XOR-ed with a key that Awake sets for
 * each instance.
 */
using LitJson;
using UnityEngine;
using System.Collections;

public class StockSellWindow : Window
{
    /// <summary>
    /// Awake replaces the initial -1 with a generated key. Every getter decodes with the current
    /// key, so a counter must be written after Awake to read back what was stored.
    /// </summary>
    private int XORKey = -1;
    public GameObject buyedItem;
    public GameObject buttonParticles;
    public UI2DSprite sprite;
    public UILabel itemHaveLabel;
    public UILabel itemSellLabel;
    public UILabel sellCostLabel;
    public UILabel itemTitle;
    public UILabel windowTitle;
    public UILabel forAllTitle;
    public UILabel sellButtonTitle;
    /// <summary>
    /// Step sizes used by the one and ten buttons; they are public, so they can be set in the
    /// inspector.
    /// </summary>
    public int count1 = 1;
    public int count10 = 10;
    private int sid;
    private int oneCost;
    private int sellPrice;
    private int startCount;
    private int haveCount;
    private int sellCount;
    private StockItem stockItem;

    /// <summary>
    /// Each masked property stores value ^ XORKey and applies the XOR again on read. For key k,
    /// storing 5 keeps 5 ^ k in the field and returns (5 ^ k) ^ k = 5.
    /// </summary>
    public int OneCost
    {
        get
        {
            return oneCost ^ XORKey;
        }
        set
        {
            oneCost = (value ^ XORKey);
        }
    }

    public int StartCount
    {
        get
        {
            return startCount ^ XORKey;
        }
        set
        {
            startCount = (value ^ XORKey);
        }
    }

    public int SellCount
    {
        get
        {
            return sellCount ^ XORKey;
        }
        set
        {
            sellCount = (value ^ XORKey);
        }
    }

    public int HaveCount
    {
        get
        {
            return haveCount ^ XORKey;
        }
        set
        {
            haveCount = (value ^ XORKey);
        }
    }

    private void Awake()
    {
        XORKey = KeyGenerator.GenerateXORKey();
    }

    /// <summary>
    /// Starts with one item selected, so the keep counter is count - 1. For example, count 7 shows
    /// 1 to sell, 6 kept and a price of one unit cost. The cost and title come from the "storage"
    /// entry for sid, and int.Parse throws if the cost is not an integer string.
    /// </summary>
    public void Initialization(int sid , int count , StockItem stockItem)
    {
        this.stockItem = stockItem;
        this.sid = sid;
        this.StartCount = count;
        NGUITools.SetActive(this.buttonParticles, false);
        this.SellCount = 1;
        this.OneCost = int.Parse(GameData.instance.jsonData["storage"][sid.ToString()]["cost"].ToString());
        this.HaveCount = this.StartCount - this.SellCount;
        this.sprite.sprite2D = SpriteManager.instance.GetSprite(sid.ToString());
        this.sellCostLabel.text = (this.SellCount * this.OneCost).ToString();
        this.itemHaveLabel.text = this.HaveCount.ToString();
        this.itemSellLabel.text = this.SellCount.ToString();
        this.itemTitle.text = GameData.instance.jsonData["storage"][sid.ToString()]["title"].ToString();
        this.windowTitle.text = Lang.localeDictionary["flash:1382952380277"];
        this.forAllTitle.text = Lang.localeDictionary["flash:1382952380131"];
        this.sellButtonTitle.text = Lang.localeDictionary["flash:1382952380277"];
    }

    /// <summary>
    /// Adds count1 only while the sell amount is below StartCount. The click sound and all three
    /// labels are refreshed on every press, even when nothing changes.
    /// </summary>
    public void PlusOne()
    {
        if (this.SellCount < this.StartCount)
        {
            this.SellCount += this.count1;
            this.HaveCount -= this.count1;
        }
        SoundManager.Instance.PlaySingle("Click");
        this.itemHaveLabel.text = this.HaveCount.ToString();
        this.itemSellLabel.text = this.SellCount.ToString();
        this.sellCostLabel.text = (this.SellCount * this.OneCost).ToString();
    }

    /// <summary>
    /// Subtracts count1 unless the amount is already 1, so this button never takes the sell amount
    /// below 1.
    /// </summary>
    public void MinusOne()
    {
        if (this.SellCount <= this.StartCount && this.SellCount != 1)
        {
            this.SellCount -= this.count1;
            this.HaveCount += this.count1;
        }
        SoundManager.Instance.PlaySingle("Click");
        this.itemHaveLabel.text = this.HaveCount.ToString();
        this.itemSellLabel.text = this.SellCount.ToString();
        this.sellCostLabel.text = (this.SellCount * this.OneCost).ToString();
    }

    /// <summary>
    /// An overshoot is clamped to selling everything. With StartCount 15 and SellCount 8, 8 + 10 =
    /// 18 becomes 15, with 0 kept.
    /// </summary>
    public void PlusTen()
    {
        if (this.SellCount < this.StartCount)
        {
            this.SellCount += this.count10;
            this.HaveCount -= this.count10;
        }
        if (this.SellCount >= this.StartCount)
        {
            this.SellCount = this.StartCount;
            this.HaveCount = 0;
        }
        SoundManager.Instance.PlaySingle("Click");
        this.itemHaveLabel.text = this.HaveCount.ToString();
        this.itemSellLabel.text = this.SellCount.ToString();
        this.sellCostLabel.text = (this.SellCount * this.OneCost).ToString();
    }

    /// <summary>
    /// Mirrors PlusTen at the low end. With SellCount 6, 6 - 10 = -4 is clamped back to 1, and the
    /// keep counter is reset to StartCount - 1.
    /// </summary>
    public void MinusTen()
    {
        if (this.SellCount <= this.StartCount && this.SellCount != 1)
        {
            this.SellCount -= this.count10;
            this.HaveCount += this.count10;
        }
        if (this.SellCount <= 1)
        {
            this.SellCount = 1;
            this.HaveCount = StartCount - 1;
        }
        SoundManager.Instance.PlaySingle("Click");
        this.itemHaveLabel.text = this.HaveCount.ToString();
        this.itemSellLabel.text = this.SellCount.ToString();
        this.sellCostLabel.text = (this.SellCount * this.OneCost).ToString();
    }

    /// <summary>
    /// The price is taken from the current counters before the stock changes, and the coins are
    /// added before the items are taken.
    /// </summary>
    public void SellFromStock()
    {
        SoundManager.Instance.PlaySingle("Click");
        this.sellPrice = this.SellCount * this.OneCost;
        Stock.instance.Add(Sid.Coin, this.sellPrice);
        Stock.instance.Take(this.sid, this.SellCount, null);
        QuestManager.instance.CheckAction("stock" , "sell" , sid.ToString() , SellCount);
        // Every sale also reports a second quest action for sid 139 with the same amount, whatever
        // item was sold.
        QuestManager.instance.CheckAction("stock", "sell", "139", SellCount);
        this.CloseWindow(false);
        // The drop effect is spawned at the window's position and is given the sale price.
        UITreasure uITreasure = UITreasure.CreateSpawner(this.transform.position);
        uITreasure.GenerateTreasure<UIDropItem>(26, this.sellPrice);
        // Requires a StockWindow from WindowManager, so the grid drops or updates the sold item.
        WindowManager.instance.GetWindow<StockWindow>().RefreshItemsPool();
        // If the originating item's sell button has an iTween component in its children, the quest
        // sell counter is cleared. CloseWindow has already run the same check just before.
        if (this.stockItem.sellButton.GetComponentInChildren<iTween>() != null)
        {
            QuestManager.instance.needSellFromQuestCount = 0;
        }
    }

    /// <summary>
    /// contentParams must hold boxed ints under "sid" and "count"; the casts throw otherwise. The
    /// base receives null rather than the parameters. The window then scales up from zero over 0.3
    /// s.
    /// </summary>
    public override void OpenWindow(int id, Hashtable contentParams)
    {
        base.OpenWindow(id, null);
        this.Initialization((int)contentParams["sid"], (int)contentParams["count"], contentParams["stockItem"] as StockItem);
        iTween.ScaleFrom(base.gameObject, iTween.Hash(new object[]
        {
            "scale",
            Vector3.zero,
            "time",
            0.3f
        }));
    }

    /// <summary>
    /// Restores full scale in case the window closes while the opening ScaleFrom tween is still
    /// running.
    /// </summary>
    public override void CloseWindow(bool CascadeClose = false)
    {
        base.CloseWindow(CascadeClose);
        if (this.stockItem.sellButton.GetComponentInChildren<iTween>() != null)
        {
            QuestManager.instance.needSellFromQuestCount = 0;
        }
        if (base.transform.localScale.x < 1f)
        {
            base.transform.localScale = Vector3.one;
        }
    }
}
