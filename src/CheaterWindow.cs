/*
 * Shows a message with the player's user ID and an optional button. The button plays a click,
 * calls TimeTraveler.Punish for banKey "1" or RepairSave for "4", and then closes the window. Any
 * other banKey, or a missing TimeTraveler, just closes. Title and button texts are set in Start.
 */
using System.Collections;
using UnityEngine;

public class CheaterWindow : Window
{
    public UILabel buttonLabel;
    public UILabel titleLabel;
    public UILabel messageLabel;
    public UILabel idLabel;
    public GameObject button;
    private string banKey = null;

    void Start()
    {
        titleLabel.text = Lang.localeDictionary["flash:1478015738627"];
        buttonLabel.text = Lang.localeDictionary["flash:1382952380298"];
    }

    public void Init(string message, bool needButton, string banKey)
    {
        messageLabel.text = message;
        idLabel.text = Lang.localeDictionary["flash:1482931430513"] + " " + User.instance.userID;
        this.banKey = banKey;
        NGUITools.SetActive(button, needButton);
    }

    public void ButtonClick()
    {
        SoundManager.Instance.PlaySingle("Click");
        if (TimeTraveler.instance != null)
        {
            if (banKey == "1")
            {
                TimeTraveler.instance.Punish();
            }
            else if (banKey == "4")
            {
                TimeTraveler.instance.RepairSave();
            }
        }

        CloseWindow();
    }

    public override void OpenWindow(int id, Hashtable contentParams)
    {
        base.OpenWindow(id);
        // "needButton" must be present as a boxed bool, or the cast throws. Missing string entries
        // become null.
        Init(contentParams["message"] as string, (bool)contentParams["needButton"], contentParams["banKey"] as string);
        iTween.ScaleFrom(
            gameObject,
            iTween.Hash("scale", UnityEngine.Vector3.zero, "time", 0.5f)
        );
    }

    public override void CloseWindow(bool CascadeClose = false)
    {
        // The scale is reset after the base close in case the opening tween was cut short.
        base.CloseWindow(CascadeClose);
        if (transform.localScale.x < 1.0f)
            transform.localScale = UnityEngine.Vector3.one;
    }
}
