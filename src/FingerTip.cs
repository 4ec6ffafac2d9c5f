/*
 * Reads placement and animation options from the hash and hands them to the gesture component on
 * the same GameObject: FingerTweenPosition for Slide, FingerTweenClick for Click.
 */
using UnityEngine;
using System.Linq;

public class FingerTip : Tip
{
	public TweenType tweenType;

	private Vector3 initPos;
	
	private UISprite sprite;
	
	public override void Initialize(params object[] args)
	{
		base.Initialize(args);
		
		Vector3 locPos = Vector3.zero;
		Vector3 to = Vector3.zero;
		Vector3 end = Vector3.zero;
		Vector3 scaleFrom = Vector3.zero;
		Vector3 scaleTo = Vector3.zero;
		if(hash.ContainsKey("locPos"))
		{
			transform.localPosition = (Vector3)hash["locPos"];
			locPos = transform.localPosition;
		}
		else
		{
			transform.localPosition = Vector3.zero;
			locPos = transform.localPosition;
		}
		
		// A "from" key changes only the tween start, not where the object sits. Without it, the
		// tween starts at the object's own local position.
		if (hash.ContainsKey("from"))
		{
			Vector3 from = (Vector3)hash["from"];
			locPos = from;
		}

		if (hash.ContainsKey("to"))
		{
			Vector3 new_to = (Vector3)hash["to"];
			to = new_to;
		}

		if (hash.ContainsKey("tweenType"))
		{
			tweenType = (TweenType)hash["tweenType"];
		}

		if (hash.ContainsKey("end"))
		{
			Vector3 new_end = (Vector3)hash["end"];
			end = new_end;
		}
		
		if (hash.ContainsKey("scaleFrom"))
		{
			Vector3 new_from = (Vector3)hash["scaleFrom"];
			scaleFrom = new_from;
		}
		
		if (hash.ContainsKey("scaleTo"))
		{
			Vector3 new_scaleTo = (Vector3)hash["scaleTo"];
			scaleTo = new_scaleTo;
		}

		// Slide duration is fixed at 1.5 s. Scale is applied only when scaleFrom is non-zero, and
		// a zero end selects the two-point tween rather than the three-point one.
		if(tweenType == FingerTip.TweenType.Slide)
		{
			FingerTweenPosition fTWS = GetComponent<FingerTweenPosition>();
			if(scaleFrom != Vector3.zero)
			{
				fTWS.setScale(scaleFrom, scaleTo);
			}
			if(end == Vector3.zero)
			{
				fTWS.Initialize(locPos, to, 1.5f);
			}
			else
			{
				fTWS.Initialize(locPos, to, end, 1.5f);
			}
		}
		else if(tweenType == FingerTip.TweenType.Click)
		{
			FingerTweenClick fTWS = GetComponent<FingerTweenClick>();
			fTWS.Initialize();
		}
	}

	public enum TweenType
	{
		Slide, Click
	}
}
