/*
 * Shows one item in a premium sale: a substituted sprite fitted to 94x94, its title and "x" with
 * the count, plus a tooltip on press.
 */
using LitJson;
using UnityEngine;

public class PremiumSaleItem : MonoBehaviour
{
    [SerializeField]
    private UILabel elementNameLabel;

    [SerializeField]
    private UILabel countLabel;

    [SerializeField]
    private UI2DSprite itemSprite;

    private string sid;

    private int count;

    public void Initialization(string sid, int count)
    {
        this.sid = sid;
        this.count = count;
        this.itemSprite.sprite2D = SpriteManager.instance.GetSpriteSubstitution(int.Parse(sid), 3);
        SpriteManager.MakeSpritePerfect(this.itemSprite, 94, 94);
        this.elementNameLabel.text = GameData.instance.jsonData["storage"][sid]["title"].ToString();
        this.countLabel.text = "x" + count.ToString();
    }

    private void OnPress(bool isDown)
    {
        if (isDown)
        {
            int outOrder = 34;
            ToolTipManager.instance.showTime = 60f;
            // The tooltip is opened by id with default offsets and sort order 34.
            ToolTipManager.instance.ShowToolTipBySid(base.gameObject, sid + "", default(Vector2), default(Vector2), false, false, outOrder);
        }
    }
}
