/*
 * A shop where items priced in sea shards are bought. On the first open, InitController scans
 * every storage entry and keeps the sids whose currency map contains the sea shard sid; later
 * opens reuse that cached list. InitWindow builds one ValuablesItem per cached sid with its price
 * and shows the shard balance. The balance stays updated through OnStockUpdate until CloseWindow
 * unsubscribes. BuyItem takes the cost and, only if that succeeds, adds one of the item and spawns
 * a drop effect at the item's position.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ValuablesShopWindow : Window {
    [SerializeField] private UILabel windowTitle;
    [SerializeField] private UILabel coinsTitle;
    [SerializeField] private UILabel coinsCount;
    [SerializeField] private UI2DSprite coinsSprite;
    [SerializeField] private GameObject valuableItem;
    [SerializeField] private GameObject buyedItem;
    /// <summary>
    /// Set after the first scan, so the storage walk runs once per window instance.
    /// </summary>
    private bool initialized;
    List<string> sidsOfDailyShop;

    public void InitController() {
        if (!initialized) {
            sidsOfDailyShop= new List<string>();
            var storage = GameData.instance.jsonData["storage"];
            foreach (string sid in storage.Keys) {
                // Entries whose currency is missing, null or empty are skipped before their keys
                // are read.
                if (storage[sid].Keys.Contains("currency") && storage[sid]["currency"] != null &&
                    storage[sid]["currency"].ToString() != string.Empty) {
                    foreach (string currencySid in storage[sid]["currency"].Keys) {
                        if (currencySid == Sid.SeaShard.ToString()) {
                            sidsOfDailyShop.Add(sid);
                        }
                    }
                }
            }
            initialized = true;
        }
        InitWindow();
    }

    public void InitWindow() {
        windowTitle.text = Lang.localeDictionary["flash:1442309571643"];
        coinsTitle.text = Lang.localeDictionary["flash:1487585494030"];
        coinsCount.text = Stock.instance.GetMaterialCount(Sid.SeaShard).ToString();
        coinsSprite.sprite2D = SpriteManager.instance.GetSprite(1159.ToString());
        grid.GetComponentInParent<UIScrollView>().ResetPosition();
        grid.GetComponent<UIGrid>().Reposition();
        foreach (string sid in sidsOfDailyShop) {
            var data = GameData.instance.jsonData["storage"][sid];
            if (data.Keys.Contains("currency") && !string.IsNullOrEmpty(data["currency"].ToString())) {
                GameObject valuableItem = NGUITools.AddChild(grid, this.valuableItem);
                // The price is read from the currency entry keyed "1159", the same sid used for
                // the coin sprite above.
                int price = int.Parse(data["currency"][1159.ToString()].ToString());
                valuableItem.GetComponent<ValuablesItem>().Init(sid, price);
                valuableItem.name = "Valuable Item " + price;
                objectsToClear.Add(valuableItem);
            }
        }
        grid.GetComponentInParent<UIScrollView>().ResetPosition();
        grid.GetComponent<UIGrid>().Reposition();
        // Scrolling is enabled only for more than six shop entries.
        grid.GetComponentInParent<UIScrollView>().enabled = sidsOfDailyShop.Count > 6;
        Stock.OnStockUpdate += RefreshCoinsCount;
    }

    void RefreshCoinsCount() {
        coinsCount.text = Stock.instance.GetMaterialCount(Sid.SeaShard).ToString();
    }

    public void BuyItem(int sid, int cost, Transform itemTransform) {

       var sd = new StatData{
            StatType      = StatisticType.objects,
            Controller    = "seashardshop",
            Action        = "buy",
            Sid           = sid.ToString(),
        };

        // When Take returns false nothing is added or spawned. sd records the purchase under the
        // seashardshop controller with the bought sid.
        if (!Stock.instance.Take(Sid.SeaShard, cost, sd))
            return;
        Stock.instance.Add(sid, 1);
        UITreasure spawner = UITreasure.CreateSpawner(itemTransform.position);
        spawner.GenerateTreasure<UIDropItem>(sid);
    }

    public override void OpenWindow(int id, Hashtable contentParams) {
        base.OpenWindow(id);
        InitController();
        iTween.ScaleFrom(gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.5f));
    }

    public override void CloseWindow(bool CascadeClose = false) {
        base.CloseWindow(CascadeClose);
        if (transform.localScale.x < 1.0f) {
            transform.localScale = Vector3.one;
        }
        ClearObjects();
        Stock.OnStockUpdate -= RefreshCoinsCount;
    }
}
