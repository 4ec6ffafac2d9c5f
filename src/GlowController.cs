/*
 * Turns a highlight on or off by toggling the glow and particle objects and pulsing a button with
 * iTween.
 */
using UnityEngine;


public class GlowController : MonoBehaviour {

    public GameObject Glow;

    public GameObject button;

    public GameObject buttonGlow;

    public GameObject particles;

    private bool is_visible;

    /// <summary>
    /// Setting the value toggles Glow, the button pulse and, if assigned, particles all together.
    /// </summary>
    public bool IsVisible
    {
        get
        {
            return is_visible;
        }

        set
        {
            is_visible = value;
            NGUITools.SetActive(Glow, value);
            SetVisibleForCoin(is_visible);
            if (particles != null)
            {
                NGUITools.SetActive(particles, is_visible);
            }
        }
    }

    /// <summary>
    /// Visible starts a linear ping-pong scale tween, one second each way, to 1.4 on the button and
    /// 1.3 on its glow. Hidden stops any running tween and resets scale to one. Nothing happens
    /// without a button.
    /// </summary>
    public void SetVisibleForCoin(bool isVisible)
    {
        if (button != null)
        {
            if (isVisible)
            {
                iTween.ScaleTo(button, iTween.Hash("name", "SellElement", "y", 1.4f, "x", 1.4f, "time", 1f, "easetype", iTween.EaseType.linear, "looptype", iTween.LoopType.pingPong));
                if (buttonGlow != null)
                {
                    iTween.ScaleTo(buttonGlow, iTween.Hash("name", "ButtonGlow", "y", 1.3f, "x", 1.3f, "time", 1f, "easetype", iTween.EaseType.linear, "looptype", iTween.LoopType.pingPong));
                }
            }
            if (!isVisible && button.GetComponent<iTween>() != null)
            {
                iTween.Stop(button);
                button.transform.localScale = Vector3.one;
            }
            if (!isVisible && buttonGlow != null && buttonGlow.GetComponent<iTween>() != null)
            {
                iTween.Stop(buttonGlow);
                buttonGlow.transform.localScale = Vector3.one;
            }
        }
    }
}
