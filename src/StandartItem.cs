/*
 * Fills a reward cell with an item's sprite and count and hooks up its tap tip. Initialization
 * must run before SetRewardChance, which reuses the stored parent window.
 */
using UnityEngine;

[RequireComponent(typeof(ClickTipOnCollider))]
public class StandartItem : MonoBehaviour
{
    [SerializeField]
    private UI2DSprite itemSprite;
    [SerializeField]
    private UILabel countLabel;
    public int Sid
    {
        get; private set;
    }
    public int Count
    {
        get; private set;
    }
    [SerializeField]
    private UILabel chanceLabel;
    private GameObject _parentWindow;

    public void Initialization(GameObject parentWindow, int sid, int count)
    {
        _parentWindow = parentWindow;
        this.Sid = sid;
        this.Count = count;

        // Prefers the shop sprite named by the item's lowercased "view" and falls back to the
        // sprite keyed by its sid.
        Sprite sprite = SpriteManager.instance.GetShopSpriteByName(GameData.instance.jsonData["storage"][this.Sid.ToString()]["view"].ToString().ToLower());
        itemSprite.sprite2D = sprite ?? SpriteManager.instance.GetSprite(this.Sid.ToString());
        countLabel.text = Count.ToString();
        GetComponent<ClickTipOnCollider>().Initialization(_parentWindow, this.Sid, false, false);
    }

    public void SetRewardChance(int percent)
    {
        // Shows the percent on the label and also puts it into the tap-tip text.
        chanceLabel.text = percent + "%";

        string text = Locale.__e("flash:1494858822112", new string[] { percent.ToString() });
        GetComponent<ClickTipOnCollider>().InitializationPhoto(_parentWindow, text);
    }
}
