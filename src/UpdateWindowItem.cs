/*
 * On click shows a 2-second tooltip for sid, anchored to the grandparent object, with a (0,50)
 * offset and character size 22.
 */
using UnityEngine;

public class UpdateWindowItem : MonoBehaviour
{
    public int sid;
    public UILabel titleLabel;
    public UI2DSprite sprite;

    void OnClick()
    {
        ToolTipManager.instance.showTime = 2f;
        ToolTipManager.instance.ShowToolTipBySidAuto(gameObject.transform.parent.parent.gameObject, gameObject, sid.ToString(),
                                                     new Vector2(1, 1), new Vector2(0, 50), true, 22, false);
    }
}
