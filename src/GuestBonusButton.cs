/*
 * Shows the guest bonus state from GuestBonusManager updates and opens its information window on
 * click.
 */
using UnityEngine;

public class GuestBonusButton : MonoBehaviour
{
    UI2DSprite buttonSprite;
    UILabel buttonLabel;

    void Awake()
    {
        buttonLabel = GetComponentInChildren<UILabel>();
        buttonSprite = GetComponentInChildren<UI2DSprite>();
    }

    /// <summary>
    /// Subscribes only while enabled; OnDisable unsubscribes if the manager still exists.
    /// </summary>
    void OnEnable()
    {
        GuestBonusManager.instance.OnButtonViewUpdate += UpdateView;
    }

    /// <summary>
    /// Sets the label and the sprite named by sidForSprit, then resizes the sprite to its native
    /// size.
    /// </summary>
    public void UpdateView(ButtonUpdateParametr param)
    {
        buttonLabel.text = param.messageText;
        buttonSprite.sprite2D = SpriteManager.instance.GetSprite(param.sidForSprit.ToString());
        SpriteManager.MakeSpritePerfect(buttonSprite);
    }

    public void ButtonClick()
    {
        GuestBonusManager.instance.OpenInformationWindow();
    }

    void OnDisable()
    {
        if(GuestBonusManager.instance != null)
        {
            GuestBonusManager.instance.OnButtonViewUpdate -= UpdateView;
        }
    }
}
