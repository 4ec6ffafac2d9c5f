/*
 * Turns hover and press on this object into static events. Hover-in and press-down raise
 * OnPressDelegate, while hover-out and release raise OnUnpressDelegate. Disabling the object also
 * raises the unpress event, so listeners are not left in the pressed state.
 */
using UnityEngine;

public class ClickBlock : MonoBehaviour
{
    public delegate void clickBlockDelegate();
    /// <summary>
    /// The events are static, so each subscriber hears every ClickBlock instance.
    /// </summary>
    public static event clickBlockDelegate OnPressDelegate;
    public static event clickBlockDelegate OnUnpressDelegate;
    void OnHover(bool isOver)
    {
        if (isOver)
        {
            if (ClickBlock.OnPressDelegate != null) ClickBlock.OnPressDelegate();
        }
        else
        {
            if (ClickBlock.OnUnpressDelegate != null) ClickBlock.OnUnpressDelegate();
        }
    }

    void OnPress(bool isDown)
    {
        if (isDown)
        {
            if (ClickBlock.OnPressDelegate != null) ClickBlock.OnPressDelegate();
        }
        else
        {
            if (ClickBlock.OnUnpressDelegate != null) ClickBlock.OnUnpressDelegate();
        }
    }

    public void OnDisable()
    {
        if (ClickBlock.OnUnpressDelegate != null) ClickBlock.OnUnpressDelegate();
    }
}
