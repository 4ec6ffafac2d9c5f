/*
 * Places a finger tip under obj at localPos via Tip.PutTip; UnHandle destroys that tip and this
 * controller.
 */
using UnityEngine;

public class FingerClickTipController : TipController
{
    public Tip tip { get; private set; }

    public void Initialize(GameObject obj, GameObject finger, Vector3 localPos)
    {
        tip = Tip.PutTip(obj, finger, "locPos", localPos);
    }

    public override void UnHandle()
    {
        Destroy(tip.gameObject);
        Destroy(this);
    }
}
