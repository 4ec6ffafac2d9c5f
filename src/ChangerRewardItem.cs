/*
 * Shows one reward slot: Initialization stores the sid and count, sets the material's sprite and
 * displays the count with an "x" prefix, e.g. 3 as "x3".
 */
using LitJson;
using UnityEngine;

public class ChangerRewardItem : MonoBehaviour
{
    [SerializeField] private UI2DSprite itemSprite;
    [SerializeField] private UILabel countLabel;
    private int _count;
    private int _itemSid;
    private bool _isPressed;

    public void Initialization(int sid, int count)
    {
        _itemSid = sid;
        _count = count;

        itemSprite.sprite2D = SpriteManager.instance.GetSprite(sid.ToString());
        countLabel.text = "x" + count;
    }
}
