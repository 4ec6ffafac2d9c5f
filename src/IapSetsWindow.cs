/*
 * Two NGUI list entries for purchase sets. SalesSetsDecorItem shows one storage item with its
 * prices, and its BuyCallback grants one unit. SalesSetsItem shows a "bulkset" entry's items and
 * counts, and its BuyCallback grants them all. Both spawn a drop animation from their own position
 * and then close the window at the front of WindowManager's queue.
 */
using System.Collections.Generic;
using System.Linq;
using CustomLogger;
using LitJson;
using UnityEngine;

public class SalesSetsDecorItem : MonoBehaviour
{
    public UILabel titleLabel;
    public UILabel descrLabel;
    public UILabel buyPriceLabel;
    public UILabel oldPriceLabel;
    public UI2DSprite itemSprite;
    public GameObject buyedItem;

    private int buyPrice;
    private int sid;
    private JsonData data;

    /// <summary>
    /// Labels start as "-", so fields missing from the storage entry stay visibly blank; the
    /// tooltip collider is tied to the object three parents up.
    /// </summary>
    public void Initialization(int sId, int newPrice)
    {
        sid = sId;
        data = GameData.instance.jsonData["storage"][sid.ToString()];
        buyPrice = newPrice;
        buyPriceLabel.text = buyPrice.ToString();
        titleLabel.text = "-";
        descrLabel.text = "-";
        oldPriceLabel.text = "-";
        if (data.Keys.Contains("title"))
            titleLabel.text = data["title"].ToString();
        if (data.Keys.Contains("description"))
            descrLabel.text = data["description"].ToString();
        if (data.Keys.Contains("price"))
            oldPriceLabel.text = data["price"][27.ToString()].ToString();

        itemSprite.sprite2D = SpriteManager.instance.GetSprite(sid.ToString());
        itemSprite.GetComponent<ClickTipOnCollider>()
            .Initialization(
                transform.parent.parent.parent.gameObject, sid, true, true);
    }

    public void BuyThisBonus()
    {
        SoundManager.Instance.PlaySingle("Click");
        DebugLogger.Log(this, "Еще не работает!");
    }

    public void BuyCallback()
    {
        Stock.instance.Add(sid, 1);
        var uiTreasure = UITreasure.CreateSpawner(gameObject.transform.position);        
        uiTreasure.GenerateTreasure<UIDropItem>(sid, 1);
        WindowManager.instance.WindowsQueue[0].Window.CloseWindow();
    }
}

public class SalesSetsItem : MonoBehaviour
{
    public UILabel buyPriceLabel;
    public UILabel oldPriceLabel;
    public UILabel[] itemTitles;
    public UILabel[] itemsCounts;
    public UI2DSprite[] itemSprites;

    private JsonData data;
    Dictionary<int, int> sidsCounts;

    int buyPrice;
    int oldPrice;

    string id;
    string actionId;

    /// <summary>
    /// The "bulkset" entry must have numeric "price_new" and "price_old", and each "items" key is a
    /// storage sid mapped to a count. Slots are filled in dictionary order, so the sprite and label
    /// arrays need at least as many elements as there are items or an index exception is thrown.
    /// Slots beyond the item count keep whatever they showed before.
    /// </summary>
    public void Initialization(string id, string actionId)
    {
        this.id = id;
        this.actionId = actionId;

        sidsCounts = new Dictionary<int, int>();
        data = GameData.instance.jsonData["bulkset"][id];


        buyPrice = int.Parse(data["price_new"].ToString());
        buyPriceLabel.text = buyPrice.ToString();

        oldPrice = int.Parse(data["price_old"].ToString());
        oldPriceLabel.text = oldPrice.ToString();


        if (data.Keys.Contains("items"))
            foreach (string sid in data["items"].Keys)
                sidsCounts.Add(int.Parse(sid), int.Parse(data["items"][sid].ToString()));

        int count = 0;
        foreach (var pair in sidsCounts)
        {
            itemSprites[count].sprite2D = SpriteManager.instance.GetSprite(pair.Key.ToString());
            itemSprites[count].GetComponent<ClickTipOnCollider>()
                            .Initialization(transform.parent.parent.parent.gameObject, pair.Key, false, false);
            itemTitles[count].text = GameData.instance.jsonData["storage"][pair.Key.ToString()]["title"].ToString();
            itemsCounts[count].text = "x" + pair.Value;
            count++;
        }
    }

    /// <summary>
    /// Adds every sid with its count to Stock, then spawns drops for the same map before closing.
    /// </summary>
    public void BuyCallback()
    {
        foreach (var item in sidsCounts)
        {
            Stock.instance.Add(item.Key, item.Value);
        }

        UITreasure uiTreasure = UITreasure.CreateSpawner(gameObject.transform.position);
        uiTreasure.GenerateTreasure<UIDropItem>(sidsCounts);

        WindowManager.instance.WindowsQueue[0].Window.CloseWindow();
    }
}
