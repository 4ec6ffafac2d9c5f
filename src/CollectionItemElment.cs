/*
 * One element slot of a collection card: Initialization stores the sid and its position in the
 * card, sets the sprite fitted to 94 by 94 and the title from storage, then refreshes. UpdateItem,
 * also run on each enable, shows "x" and the count in full color when the stock holds more than
 * zero, otherwise an empty label and a sprite at alpha 140 of 255.
 */
using UnityEngine;
using LitJson;

public class CollectionItemElment : MonoBehaviour
{
    private int sid;
    private int count;
    public UILabel elementNameLabel;
    public UILabel countLabel;
    public UI2DSprite itemSprite;
    public int arr_ind;

    public void Initialization(int sid, int arr_ind)
    {
        this.sid = sid;
        this.arr_ind = arr_ind;

        itemSprite.sprite2D = SpriteManager.instance.GetSprite(sid.ToString());
        SpriteManager.MakeSpritePerfect(itemSprite, 94, 94);
        elementNameLabel.text = GameData.instance.jsonData["storage"][sid.ToString()]["title"].ToString();

        UpdateItem();
    }

    public void UpdateItem()
    {
        if (Stock.instance.CheckMaterial(sid))
        {
            count = Stock.instance.GetMaterialCount(sid);
            
            SetActive(count > 0);
        }
        else
        {
            SetActive(false);
        }
    }

    //Called from NGUI event
    private void OnPress(bool isDown)
    {
        if (isDown)
        {
            // Elements after the third place their tooltip on the left side.
            bool isLeftSide = arr_ind > 2;
            int anchor = 34;
         
         
            ToolTipManager.instance.showTime = 60;
            
            // These five sids get one fixed localized text instead of their own tooltip.
            if (sid == 3014 || sid == 3015 || sid == 3016 || sid == 3017 || sid == 3018)
            {
                ToolTipManager.instance.ShowToolTip(gameObject, Lang.localeDictionary["flash:1507301935290"], Vector2.zero, Vector2.zero, isLeftSide, false, anchor);
            }
            else
            {
                ToolTipManager.instance.ShowToolTipBySid(gameObject, sid.ToString(), Vector2.zero, Vector2.zero, isLeftSide, false, anchor);
            }
        }
    }

    private void SetActive(bool value)
    {
        if (value)
        {
            countLabel.text = "x" + count;
            itemSprite.color = Color.white;
        }
        else
        {
            countLabel.text = string.Empty;
            itemSprite.color = new Color32(255, 255, 255, 140);
        }
    }

    private void OnEnable()
    {
        UpdateItem();
    }
}
