/*
 * Shows one item for sale in the pet shop, with its sprite fitted to 108x108, its title and its
 * cost, and forwards a purchase click to the open PetShopWindow. Item "3647" starts disabled once
 * the event data's isMainGoldenBuy flag is set.
 */
using LitJson;
using UnityEngine;

public class PetShopItem : MonoBehaviour
{
    public UI2DSprite itemSprite;

    public UILabel itemTitle;

    public UILabel itemCostLabel;

    public UISprite buttonBack;

    public GameObject button;

    private string itemSid;

    private int intSid;

    private int itemCost;

    /// <summary>
    /// sid is kept both as a string, for data and sprite lookups, and as an int, for the currency
    /// check; int.Parse throws if it is not numeric.
    /// </summary>
    public void Init(string sid, int cost)
    {
        this.intSid = int.Parse(sid);
        this.itemSid = sid;
        this.itemCost = cost;
        this.itemCostLabel.text = cost.ToString();
        this.itemTitle.text = GameData.instance.jsonData["storage"][sid]["title"].ToString();
        this.itemSprite.sprite2D = SpriteManager.instance.GetSprite(sid);
        SpriteManager.MakeSpritePerfect(this.itemSprite, 108, 108);
        if (sid == "3647" && EventsManager.Instance.petMaterialData.isMainGoldenBuy)
        {
            Disable();
        }
    }

    /// <summary>
    /// Turning off the collider stops further clicks, while the button stays visible with its
    /// replaced label.
    /// </summary>
    public void Disable()
    {
        this.button.GetComponentInChildren<UILabel>().text = Lang.localeDictionary["flash:1382952380080"];
        this.button.GetComponent<Collider>().enabled = false;
    }

    public void BuyThisItem()
    {
        SoundManager.Instance.PlaySingle("Click");
        PetShopWindow window = WindowManager.instance.GetWindow<PetShopWindow>();
        // If no PetShopWindow is open, the click only plays the sound.
        if ((bool)window)
        {
            // The row passes itself along with the id and cost.
            window.BuyItem(int.Parse(this.itemSid), this.itemCost, this);
        }
    }

    private void OnPress(bool isDown)
    {
        if (isDown)
        {
            ToolTipManager.instance.showTime = 60f;
            if (Stock.IsCurrency(this.intSid))
            {
                ToolTipManager.instance.ShowToolTipBySidAuto(base.transform.gameObject, base.gameObject, this.intSid.ToString(), Vector2.one, new Vector2(0f, 50f), false, -1, false);
            }
            else
            {
                // Non-currency tooltips are anchored to the item's grandparent rather than the
                // item itself.
                ToolTipManager.instance.ShowToolTipBySidAuto(base.transform.parent.parent.gameObject, base.gameObject, this.intSid.ToString(), Vector2.one, new Vector2(0f, 50f), true, 36, true);
            }
        }
    }
}
