/*
 * One entry in the valuables shop, paid with SeaShard. Init fills the title, sprite and cost, and
 * keeps the buy button greyed out and unclickable while the cost is above the SeaShard stock,
 * re-checking on every stock update. Buying hands the sid, cost and transform to
 * ValuablesShopWindow, and pressing shows a tooltip.
 */
using UnityEngine;

public class ValuablesItem : MonoBehaviour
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
        // Fits the sprite into a 108 by 108 area.
        SpriteManager.MakeSpritePerfect(itemSprite, 108, 108);

        CheckButtonState();
        // The subscription is added in Init and removed in OnDisable. An item disabled and
        // re-enabled stays unsubscribed until Init runs again.
        Stock.OnStockUpdate += CheckButtonState;
    }

    void CheckButtonState()
    {
        // With a cost of 10, holding 9 shards greys out and disables the button, while holding 10
        // makes it yellow and clickable.
        if(itemCost > Stock.instance.GetMaterialCount(Sid.SeaShard))
        {
            buttonBack.spriteName = "GreyButtonSoft";
            button.GetComponent<UIButton>().normalSprite = "GreyButtonSoft";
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

        ValuablesShopWindow win = WindowManager.instance.GetWindow<ValuablesShopWindow>();
        // If the shop window is not open, the click only plays the sound.
        if(win)
        {
            win.BuyItem(int.Parse(itemSid), itemCost, this.transform);
        }
    }

    void OnDisable()
    {
        Stock.OnStockUpdate -= CheckButtonState;
    }

    void OnPress(bool isDown)
    {
        if(!isDown)
        {
            return;
        }
        
        ToolTipManager.instance.showTime = 60f;
        // Currency tooltips anchor on the item itself with size -1 and no description. Other items
        // anchor two parents up with size 36 and both flags set.
        if(Stock.IsCurrency(intSid))
        {
            ToolTipManager.instance.ShowToolTipBySidAuto(transform.gameObject, gameObject, intSid.ToString(),
                                                         new Vector2(1, 1), new Vector2(0, 50), false, -1, false);
        }
        else
        {
            ToolTipManager.instance.ShowToolTipBySidAuto(this.transform.parent.parent.gameObject, gameObject, intSid.ToString(),
                                                         Vector2.one, new Vector2(0, 50), true, 36, true);
        }
    }
}
