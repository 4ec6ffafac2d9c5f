/*
 * Toggles the buy button's highlight by showing or hiding its particle object and enabling or
 * disabling an attached TweenScale, then records the state in IsHighlight.
 */
using UnityEngine;

public class BuyButton : MonoBehaviour
{
    public GameObject buyButtonParticles;

    public bool IsHighlight { get; private set; }

    public void HightLight(bool light)
    {
        if (light)
        {
            NGUITools.SetActive(buyButtonParticles, true);
            // The scale tween is optional; without one only the particles change.
            if (GetComponent<TweenScale>() != null)
            {
                GetComponent<TweenScale>().enabled = true;
            }
        }
        else
        {
            NGUITools.SetActive(buyButtonParticles, false);
            if (GetComponent<TweenScale>() != null)
            {
                GetComponent<TweenScale>().enabled = false;
            }
        }
        IsHighlight = light;
    }
}
