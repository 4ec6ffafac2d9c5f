/*
 * Loops a tap animation. The finger shrinks to half scale over 1 s; after HandDelay a ring grows
 * from zero to four times its size while fading, then the finger fades. One frame after that fade
 * ends, everything resets and the cycle starts again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FingerTweenClick : MonoBehaviour
{
	public GameObject Finger;
	public GameObject Round;

	public float HandDelay = 0.5f;

	private TweenScale tweenScale;
	private TweenAlpha tweenAlpha;

	private TweenScale roundTweenScale;
	private TweenAlpha roundTweenAlpha;

	private Vector3 fingerScale;
	

	public void Initialize()
	{
		tweenScale = Finger.GetComponent<TweenScale>();
		tweenAlpha = Finger.GetComponent<TweenAlpha>();
		// Callbacks are bound by method name here and in the iTween "oncomplete" hash, so renaming
		// tweenFadeFinish or tweenComplete breaks the loop. Calling Initialize twice adds a second
		// fade callback.
		tweenAlpha.onFinished.Add(new EventDelegate(this, "tweenFadeFinish"));

		roundTweenScale = Round.GetComponent<TweenScale>();
		roundTweenAlpha = Round.GetComponent<TweenAlpha>();
		
		Round.transform.localScale = Vector3.zero;
		
		fingerScale = transform.localScale;
		startTweens();
	}
	
	private void startTweens()
	{
		iTween.ScaleTo(Finger, iTween.Hash("x", 0.5f, "y", 0.5f, "time", 1.0f));
		StartCoroutine(wiatForFinger());
	}
	
	IEnumerator wiatForFinger()
	{
		yield return new WaitForSeconds(HandDelay);
		tweenFingerComplete();
	}

	private void tweenFingerComplete()
	{
		iTween.ScaleTo(Round, iTween.Hash("x", 4.0f, "y", 4.0f, "time", 0.4f, "oncomplete", "tweenComplete", "oncompletetarget", gameObject));
		roundTweenAlpha.PlayForward();
	}

	private void tweenComplete()
	{
		roundTweenAlpha.ResetToBeginning();
		Round.transform.localScale = Vector3.zero;
		tweenAlpha.PlayForward();
	}
	
	private void tweenFadeFinish()
	{
		StartCoroutine(waitStart());
	}
	
	IEnumerator waitStart()
	{
		yield return null;
		tweenAlpha.ResetToBeginning();
		tweenScale.ResetToBeginning();
		Finger.transform.localScale = fingerScale;
		startTweens();
	}

	
}
