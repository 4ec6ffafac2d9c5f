/*
 * A button that stops every worker's task on click and turns transparent while any window is open.
 */
using UnityEngine;

public class StopCharactersActions : MonoBehaviour {

    private UIButton button;

    private void OnClick()
    {
        SoundManager.Instance.PlaySingle("Click");
        WorkersController.Instance.mworkers.StopAllWorks();
    }

    void OnEnable()
    {
        WindowManager.OnOpenFirstWindow += SetUnvisible;
        WindowManager.OnCloseLastWindow += SetVisible;
    }

    void OnDisable()
    {
        WindowManager.OnOpenFirstWindow -= SetUnvisible;
        WindowManager.OnCloseLastWindow -= SetVisible;
        // Restoring the alpha on disable stops the button from staying transparent once it is
        // unsubscribed.
        SetVisible();
    }

    void SetVisible()
    {
        GetComponent<UISprite>().color = new Color32(255, 255, 255, 255);
    }

    /// <summary>
    /// Hides the button only by zeroing the sprite alpha; the object stays active.
    /// </summary>
    void SetUnvisible(Window wnd)
    {
        GetComponent<UISprite>().color = new Color32(255, 255, 255, 0);
    }
}
