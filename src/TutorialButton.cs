/*
 * Drives a tutorial button: shortly after being enabled during the tutorial world state it shows a
 * help arrow tip, and a click removes the arrow, plays a click sound and reports to
 * TutorialController. A button named "PutButton" also clicks its parent StockItem and stays
 * clickable, while any other button clears the window queue and ignores further clicks until it is
 * re-enabled.
 */
using UnityEngine;


public class TutorialButton : MonoBehaviour
{
    [SerializeField]
    bool arrowOnTop = false;
    [SerializeField]
    GameObject helpArrow;

    Tip arrw_tip;
    bool wasClicked;

    public void TutorialButtonClicked()
    {
        if (wasClicked)
            return;

        HideArrow();

        SoundManager.Instance.PlaySingle("Click");

        if (gameObject.name == "PutButton")
        {
            GetComponentInParent<StockItem>().Click();
            TutorialController.instance.TutorialUnitClick();
        }
        else
        {
            TutorialController.instance.TutorialUnitClick();

            WindowManager.instance.ClearQueue();
            wasClicked = true;
        }
    }

    void OnEnable()
    {
        Invoke("CheckButton", 0.1f);
    }

    void CheckButton()
    {
        // Resetting here lets each enable allow one more click, even outside the tutorial.
        wasClicked = false;

        if (WorldManager.instance.worldState != WorldState.TUTORIAL)
            return;
        if (helpArrow == null)
            return;

        ShowArrow();
    }

    void ShowArrow()
    {
        if (arrowOnTop)
            arrw_tip = Tip.PutTipUI(gameObject, helpArrow, new object[] { "parSize", new Vector2(200f, 65f), "dir", ArrowUITip.Direction.Top });
        else
            arrw_tip = Tip.PutTipUI(gameObject, helpArrow, new object[] { "parSize", new Vector2(100f, 65f), "dir", ArrowUITip.Direction.Left });
    }

    void HideArrow()
    {
        if(arrw_tip != null && arrw_tip.gameObject != null)
            Destroy(arrw_tip.gameObject);
    }
}
