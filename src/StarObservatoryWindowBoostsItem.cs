/*
 * Base for one boost slot in the observatory window: it shows the stock count, icon and gem price
 * of one material, keeps the count label current through Stock.OnStockUpdate, and buys one unit
 * for gems. Initialize has to run before any other call, because the handlers read the search, sid
 * and price it stores. Subclasses use the protected fields to run the boost itself.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class StarObservatoryWindowBoostsItem : MonoBehaviour
{
    [SerializeField]
    protected StarObservatoryWindow starObservatoryWindow;
    [SerializeField]
    protected UI2DSprite icon;
    [SerializeField]
    protected BoxCollider boxCollider;
    [SerializeField]
    private UILabel amountOnStock;
    [SerializeField]
    private UILabel priceLabel;
    [SerializeField]
    protected GameObject onBoosterParticles;

    protected Search search;
    protected string sid;
    private int price;

    protected StarObservatoryWindowBoostsItem() { }

    public void Initialize(Search search, string sid, int price)
    {
        // sid must parse as an integer because it also serves as the Stock material id;
        // Convert.ToInt32 throws on any other text.
        amountOnStock.text = Stock.instance.GetMaterialCount(System.Convert.ToInt32(sid)).ToString();
        icon.sprite2D = SpriteManager.instance.GetSprite(sid);
        priceLabel.text = price.ToString();
        this.search = search;
        this.sid = sid;
        this.price = price;
        // Removing the handler before adding it keeps a single handler even when Initialize runs
        // again.
        Stock.OnStockUpdate -= OnStockUpdate;
        Stock.OnStockUpdate += OnStockUpdate;
    }

    private void OnStockUpdate()
    {
        amountOnStock.text = Stock.instance.GetMaterialCount(System.Convert.ToInt32(sid)).ToString();
    }

    public void EnabledBoosts()
    {
        boxCollider.enabled = true;
    }

    public void DisabledBoosts()
    {
    }

    public void Tip()
    {
        ToolTipManager.instance.ShowToolTipBySid(gameObject, sid, new Vector2(1.0f, 1.0f), new Vector3(-20, 60, 0), true, false, -1);
    }

    public void OnBuyButton()
    {
        var reward = new Dictionary<int, int>();
        reward.Add(System.Convert.ToInt32(sid), 1);

        if (Stock.instance.GetMaterialCount(Sid.Gem) >= price)
        {
            var treasure = UITreasure.CreateSpawner(transform.position + new Vector3(-0.5f, 0, 0));
            treasure.GenerateTreasure<UIDropItem>(reward);
            Stock.instance.Add(System.Convert.ToInt32(sid));
            Stock.instance.Take(Sid.Gem, price);
        }
        else
        {
            // During a game a short gem balance does nothing; the gem purchase window opens only
            // outside a game.
            if (!starObservatoryWindow.isGame)
            {
                WindowManager.instance.helper.OpenPurchaseWindow(Sid.Gem, WindowPriority.OverOtherWindows);
            }
        }
    }
}
