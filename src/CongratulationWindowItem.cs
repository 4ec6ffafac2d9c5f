/*
 * Shows one reward in a congratulation window: SetCount stores the amount and displays it as "x"
 * plus the count, and a click shows the tooltip for sid anchored two levels up with showTime 2.
 */
using UnityEngine;

public class CongratulationWindowItem : MonoBehaviour
{
    public int sid;
    
    public UILabel titleLabel;
    public UI2DSprite sprite;
    public UILabel countLabel;

    private int _count;

    public void SetCount(int count)
    {
        this._count = count;
        countLabel.text = "x" + count;
    }

    void OnClick()
    {
        ToolTipManager.instance.showTime = 2;
        ToolTipManager.instance.ShowToolTipBySidAuto(gameObject.transform.parent.parent.gameObject, gameObject, sid.ToString(),
            new Vector2(1.2f, 0.8f), new Vector2(0f, 50f), true, 22);
    }
}
