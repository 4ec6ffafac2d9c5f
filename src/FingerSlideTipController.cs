/*
 * Places a finger prefab as a Slide FingerTip under unit, moving from from to to, optionally with
 * a scale pair. UnHandle destroys the tip if one was placed, then this controller.
 */
using System.Linq;
using UnityEngine;

public class FingerSlideTipController : TipController
{
    private Tip tip;

    public void Initialize(GameObject unit , GameObject fingerPrefab, Vector3 from, Vector3 to)
    {
		tip = Tip.PutTip(unit, fingerPrefab, "locPos", from, "to" , to, "tweenType", FingerTip.TweenType.Slide);
    }

	public void Initialize(GameObject unit, GameObject fingerPrefab, Vector3 from, Vector3 to, Vector3 scaleFrom, Vector3 scaleTo)
	{
		tip = Tip.PutTip(unit, fingerPrefab, "locPos", from, "to", to, "tweenType", FingerTip.TweenType.Slide, "scaleFrom", scaleFrom, "scaleTo", scaleTo);
	}

    public override void UnHandle()
    {
		if(tip != null)
			Destroy(tip.gameObject);
        Destroy(this);
    }
}
