/*
 * Shows one pearl-priced item in the pirate shop. Init fills the title, price and sprite, and
 * subscribes CheckButtonState to stock updates; OnDisable removes that subscription. Buying is
 * passed to the open PirateShopWindow, and pressing the item shows a tooltip.
 */
using LitJson;
using UnityEngine;

public class PearlItem : MonoBehaviour
{
    public UI2DSprite itemSprite;
    public UILabel itemTitle;
    public UILabel itemCostLabel;
    public UISprite buttonBack;
    public GameObject button;

    private string itemSid;
    private int intSid;
    private int itemCost;

    public void Init(string sid, int cost)
    {
        intSid = int.Parse(sid);
        itemSid = sid;
        itemCost = cost;
        itemCostLabel.text = cost.ToString();
        itemTitle.text = GameData.instance.jsonData["storage"][sid]["title"].ToString();
        itemSprite.sprite2D = SpriteManager.instance.GetSprite(sid);
        // Fits the sprite into a 108 by 108 box.
        SpriteManager.MakeSpritePerfect(itemSprite, 108, 108);
       
        CheckButtonState();
        Stock.OnStockUpdate += CheckButtonState;
    }

    private void CheckButtonState()
    {
        // Example: cost 50 with 49 pearls greys the button and disables its collider, so it cannot
        // be clicked until stock changes.
        if (itemCost > Stock.instance.GetMaterialCount(Sid.Pearl))
        {
            buttonBack.spriteName = "ShopItemButtonGrey";
            button.GetComponent<UIButton>().normalSprite = "ShopItemButtonGrey";
            button.GetComponentInChildren<UILabel>().effectColor = new Color32(137, 132, 123, 255);
            button.GetComponent<Collider>().enabled = false;    
        }
        else
        {
            buttonBack.spriteName = "YellowButton";
            button.GetComponent<UIButton>().normalSprite = "YellowButton";
            button.GetComponentInChildren<UILabel>().effectColor = new Color32(165, 107, 0, 255);
            button.GetComponent<Collider>().enabled = true;
        }
    }

    public void BuyThisItem()
    {
        SoundManager.Instance.PlaySingle("Click");
        var window = WindowManager.instance.GetWindow<PirateShopWindow>();
        // Does nothing when the shop window is not available.
        if (window)
            window.BuyItem(int.Parse(itemSid), itemCost, transform);
    }

    private void OnDisable()
    {
        Stock.OnStockUpdate -= CheckButtonState;
    }

    private void OnPress(bool isDown)
    {
        // Reacts only to the press, not the release, and keeps the tooltip up for 60.
        if (!isDown) return;
        ToolTipManager.instance.showTime = 60;
        // Currency tooltips anchor to this item. Others anchor to the grandparent object and pass
        // extra display options.
        if(Stock.IsCurrency(intSid))
            ToolTipManager.instance.ShowToolTipBySidAuto(
                transform.gameObject.gameObject,
                gameObject,
                intSid.ToString(),
                Vector2.one,
                new Vector2(0, 50));
        else
            ToolTipManager.instance.ShowToolTipBySidAuto(
                transform.parent.parent.gameObject,
                gameObject,
                intSid.ToString(),
                Vector2.one,
                new Vector2(0, 50),
                true,
                36,
                true);
    }
}
