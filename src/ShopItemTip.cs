/*
 * While pressed, shows the shop item's sid tooltip, anchored to BoundParent's grandparent, and
 * hides it on release. Nothing happens while the item has no ItemData.
 */
using UnityEngine;

public class ShopItemTip : MonoBehaviour
{
    public ShopItem shopItem;
    private long _pressTime;
    protected readonly double PressDuration = 100d;

    protected void OnPress(bool pressed)
    {            
        if (shopItem.ItemData == null) return;
        if (pressed) {
            ToolTipManager.instance.ShowToolTipBySidAutoDescription(BoundParent.transform.parent.parent.gameObject, shopItem.gameObject, shopItem.ItemData.ItemSid.ToString(),
                new Vector2(20f, 75f), new Vector2(1f, 1f), 26);
        }
        else {
            ToolTipManager.instance.HideToolTip();
        }
    }
    public GameObject BoundParent; 
}
