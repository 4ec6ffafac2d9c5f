/*
 * A help popup whose five labels get localized text in Start. It scales up from zero over 0.5 s
 * when opened, and closing restores full scale if it interrupts that tween.
 */
using UnityEngine;
using System.Collections;

public class TerritoryHelpWindow : Window
{
    public UILabel title;

    public UILabel firstLabel;

    public UILabel secondLabel;

    public UILabel thirdLabel;

    public UILabel okButton;

    void Start()
    {
        title.text = Lang.localeDictionary["flash:1382952380254"];

        firstLabel.text = Lang.localeDictionary["flash:1484147946158"];

        secondLabel.text = Lang.localeDictionary["flash:1484148153638"];

        thirdLabel.text = Lang.localeDictionary["flash:1484148208094"];

        okButton.text = Lang.localeDictionary["flash:1382952380298"];
    }

    public override void OpenWindow(int id, Hashtable contentParams)
    {
        base.OpenWindow(id, null);
        iTween.ScaleFrom(gameObject,
            iTween.Hash(
                "scale", Vector3.zero,
                "time", 0.5f)
            );
    }

    /// <summary>
    /// Restores full scale, as a close during the opening ScaleFrom would otherwise leave the
    /// window shrunk.
    /// </summary>
    public override void CloseWindow(bool CascadeClose = false)
    {
        base.CloseWindow(CascadeClose);

        if (transform.localScale.x<1)
        {
           transform.localScale = Vector3.one;
        }
    }
}
