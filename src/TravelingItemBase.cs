using UnityEngine;

/// <summary>
/// Базовый класс для GameObject-ов непосредственно добавляемых на сцену (например в Grid)
/// </summary>
public class TravelingItemBase : MonoBehaviour
{
    /// <summary>
    /// Название Yellow Box'а
    /// </summary>
    [SerializeField] private UILabel _nameLabel;
    /// <summary>
    /// Иконка Yellow Box'а
    /// </summary>
    [SerializeField] private UI2DSprite _itemSprite;

    protected TravelingItemDataBase _itemData;

    /// <summary>
    /// Инициализация
    /// </summary>
    protected void Initialization(TravelingItemDataBase itemData)
    {
        _itemData = itemData;

        _nameLabel.text = _itemData.Title;

        _itemSprite.sprite2D = _itemData.Sprite;
        SpriteManager.MakeSpritePerfect(_itemSprite);
    }

    // вызывается при нажатии и отпускании кнопки мыши.
    void OnPress(bool isDown)
    {
        if (WorldManager.instance.IsTutorial)
            return;
        if (isDown)
        {
            ToolTipManager.instance.showTime = 60;
            ToolTipManager.instance.ShowToolTipBySidAuto(
                gameObject.transform.parent.parent.gameObject,
                gameObject,
                _itemData.Sid.ToString(),
                Vector2.zero,
                Vector2.zero,
                true,
                30);
        }
    }

    public int GetItemSid()
    {
        return _itemData.Sid;
    }
}
