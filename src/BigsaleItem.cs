/*
 * Shows one item row of a big sale offer. Initialization reads the item's JSON entry (bonus count,
 * material sid, new and old price strings), fills the labels and binds the tooltip collider.
 * SetViewSettings then colours the back and picks the sprite. The price strings select the
 * IapType, so GetIapType and GetOldPriceType only work after Initialization has run. The sale id
 * and item id supply the sid, sub-sid and path that the purchase flow reads through the IAP
 * interfaces, and BuyIapWithReward passes this object to IAPNative as the buyer.
 */
using System;
using CustomLogger;
using LitJson;
using UnityEngine;
using IAPSystem.IapTypes;

public class BigsaleItem : MonoBehaviour, IAPSystem.IIapItem, IAPSystem.IIapOldPrice, IAPSystem.IIapSubItem
{
	[SerializeField]
    private UILabel buyPriceLabel;
    [SerializeField]
    private UILabel oldPriceLabel;
    [SerializeField]
    private UILabel countLabel;
    [SerializeField]
    private UILabel itemLabel;
    [SerializeField]
    private UISprite back;
    [SerializeField]
    private UI2DSprite itemSprite;

    private int _materialSid;
    private int _saleId;
    private int _bonusCount;
    private int _itemId;
    private string _price;
    private string _oldPrice;

    /// <summary>
    /// bigSaleId must be a decimal integer string, or int.Parse throws FormatException. data must
    /// hold "c", "sID", "pn" and "po", and "sID" must be a key in the storage JSON.
    /// </summary>
    public void Initialization(JsonData data, string bigSaleId, int itemId)
    {
        _saleId = int.Parse(bigSaleId);
        _itemId = itemId;
        _bonusCount = int.Parse(data["c"].ToString());
        _materialSid = int.Parse(data["sID"].ToString());
        _price = data["pn"].ToString();
        _oldPrice = data["po"].ToString();
        itemLabel.text = GameData.instance.jsonData["storage"][_materialSid.ToString()]["title"].ToString();
        countLabel.text = "x" + _bonusCount;
        buyPriceLabel.text = "$" + _price;
        oldPriceLabel.text = Lang.localeDictionary["flash:1407398101201"] + " " + _oldPrice + "$";
        // Replaces the dollar text set above with the store's localized price for the product
        // mapped from the new price, so an unmapped price throws here.
        buyPriceLabel.text = IAPNative.Instance.GetProductLocalizedPriceString(GetIapType().IapName);
        itemSprite.GetComponent<ClickTipOnCollider>().Initialization(gameObject, _materialSid, false, false);
    }

    public void SetViewSettings(int itemNumber, Color backColor)
    {
        back.color = backColor;
        // The sprite comes from both the material sid and itemNumber, so the same material can get
        // a different sprite for a different number.
        itemSprite.sprite2D = SpriteManager.instance.GetSpriteSubstitution(_materialSid, itemNumber);
    }

    public IapType GetOldPriceType()
    {
        return GetIapTypeFromPrice(_oldPrice);
    }
    /// <summary>
    /// Maps an exact price string to a big sale product type: "10" gives BigSale10. Only the ten
    /// listed strings match, with no trimming or number parsing, so "10.0" or " 10" reaches the
    /// default and throws ArgumentOutOfRangeException.
    /// </summary>
    private IapType GetIapTypeFromPrice(string price)
    {
        switch (price)
        {
            case "2":
                return IapBigSalesTypes.BigSale2;
            case "5":
                return IapBigSalesTypes.BigSale5;
            case "8":
                return IapBigSalesTypes.BigSale8;
            case "10":
                return IapBigSalesTypes.BigSale10;
            case "15":
                return IapBigSalesTypes.BigSale15;
            case "20":
                return IapBigSalesTypes.BigSale20;
            case "35":
                return IapBigSalesTypes.BigSale35;
            case "50":
                return IapBigSalesTypes.BigSale50;
            case "70":
                return IapBigSalesTypes.BigSale70;
            case "100":
                return IapBigSalesTypes.BigSale100;
            default:
                throw new ArgumentOutOfRangeException("Данная цена отсутствует. Эту ошибку надо исправить.");
        }
    }
    public IapType GetIapType()
    {
        return GetIapTypeFromPrice(_price);
    }
    public string GetPath()
    {
        // With sale 12 and item 3 this yields "bigsale/12/items/3/items".
        var str = "bigsale/" + _saleId + "/items/" + _itemId + "/items";
        return str;
    }

    public string GetSid()
    {
        return _saleId.ToString();
    }

    public string GetSubSid()
    {
        return _itemId.ToString();
    }

    public void BuyIapWithReward()
    {
		SoundManager.Instance.PlaySingle("Click");
        IAPNative.Instance.TryBuy(GetIapType().IapName, this);
    }

    public void CreateUnitTest()
    {
        DebugLogger.Log(this, "BigSale ID: " + _saleId, LogColor.Chocolate);
        DebugLogger.Log(this, "Path: " + GetPath(), LogColor.Crimson);
        DebugLogger.Log(this, GetIapType().IapName + " - IapType of BigSaleItem with price: " + _price, LogColor.DarkOrange);
    }

}
