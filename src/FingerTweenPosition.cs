/*
 * Loops a slide gesture. The finger scales to fingerScaleTo over 0.5 s; after 0.2 s the ring gives
 * a punch-scale if it has a sprite, then the finger slides along its TweenPosition, optionally
 * continuing in a second stage to end. When the slide ends, the finger and ring fade. When the
 * finger fade ends its sprite is hidden, and on the next frame all tweens are reset, scales
 * restored and the loop restarts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class FingerTweenPosition : MonoBehaviour
{
	public GameObject Finger;
	public GameObject Round;

	private TweenPosition tweenPos;
	private TweenPosition tweenPosSecondStage;
	private TweenAlpha tweenAlpha;
	private UISprite sprite;

	private TweenScale roundTweenScale;
	private TweenAlpha roundTweenAlpha;
	
	
	private Vector3 fingerScale;
	private Vector3 roundScale;
	
	private UISprite roundSprite;

	/// <summary>
	/// Target scale for the finger's grow step and the ring's punch. setScale overrides it, and
	/// must run before Initialize to affect the first loop.
	/// </summary>
	private Vector3 fingerScaleTo = new Vector3(0.8f, 0.8f, 0.8f);

	/// <summary>
	/// Позиции начала и конца твина
	/// </summary>
	/// <param name="from"></param>
	/// <param name="to"></param>
	/// <param name="duration"></param>
	public void Initialize(Vector3 from, Vector3 to, float duration)
	{
		// The scales captured here are restored on every loop, so they must be the rest pose when
		// Initialize runs.
		sprite = Finger.GetComponent<UISprite>();
		
		fingerScale = Finger.transform.localScale;
		roundScale = Round.transform.localScale;
		
		roundTweenAlpha = Round.GetComponent<TweenAlpha>();
		
		roundSprite = Round.GetComponent<UISprite>();
		
		tweenAlpha = Finger.GetComponent<TweenAlpha>();
		tweenAlpha.onFinished.Add(new EventDelegate(this, "tweenPositionFadeFinish"));
		
		tweenPos = Finger.GetComponent<TweenPosition>();
		tweenPos.from = from;
		tweenPos.to = to;
		tweenPos.onFinished.Add(new EventDelegate(this, "tweenPosFinish"));
		tweenPos.duration = duration;

		startTweensPosition();
		
		
	}

	public void Initialize(Vector3 from, Vector3 to, Vector3 end, float duration)
	{
		sprite = Finger.GetComponent<UISprite>();

		fingerScale = Finger.transform.localScale;
		roundScale = Round.transform.localScale;

		roundTweenAlpha = Round.GetComponent<TweenAlpha>();

		roundSprite = Round.GetComponent<UISprite>();

		tweenAlpha = Finger.GetComponent<TweenAlpha>();
		tweenAlpha.onFinished.Add(new EventDelegate(this, "tweenPositionFadeFinish"));

		tweenPos = Finger.GetComponent<TweenPosition>();
		tweenPos.from = from;
		tweenPos.to = to;
		tweenPos.onFinished.Add(new EventDelegate(this, "tweenCompleteFirstStage"));
		// The slide is split three to one: with duration 1.5, the first stage takes 1.125 s and
		// the second 0.375 s.
		tweenPos.duration = duration / 4.0f * 3.0f;

		tweenPosSecondStage = Finger.AddComponent<TweenPosition>();
		// Created disabled so it stays idle until tweenCompleteFirstStage plays it; waitStart
		// resets it on each loop.
		tweenPosSecondStage.enabled = false;
		tweenPosSecondStage.from = to;
		tweenPosSecondStage.to = end;
		tweenPosSecondStage.onFinished.Add(new EventDelegate(this, "tweenPosFinish"));
		tweenPosSecondStage.duration = duration / 4.0f;

		startTweensPosition();


	}
	
	public void setScale(Vector3 scaleFrom, Vector3 scaleTo)
	{
		gameObject.transform.localScale = scaleFrom;
		fingerScaleTo = scaleTo;
	}
	
	private void startTweensPosition()
	{
		// The ring stays hidden during the grow step and reappears when its punch starts.
		if (roundSprite != null)
		{
			roundSprite.enabled = false;
		}
		
		iTween.ScaleTo(Finger, iTween.Hash("x", fingerScaleTo.x, "y", fingerScaleTo.y, "time", 0.5f));
		StartCoroutine(wiatForFingerPosition());
	}
	
	IEnumerator wiatForFingerPosition()
	{
		yield return new WaitForSeconds(0.2f);
		tweenFingerComplete();
	}

	private void tweenFingerComplete()
	{
		if (roundSprite != null)
		{
			iTween.PunchScale(Round, iTween.Hash("x", fingerScaleTo.x, "y", fingerScaleTo.y, "time", 0.6f, "oncomplete", "tweenPositionComplete", "oncompletetarget", gameObject));
			
			roundSprite.enabled = true;
		}
		else
		{
			tweenPositionComplete();
		}
	}
	
	private void tweenPositionComplete()
	{
		// Puts the ring back to its captured scale after the punch, before the slide starts.
		Round.transform.localScale = roundScale;
		tweenPos.PlayForward();
	}

	private void tweenCompleteFirstStage()
	{
		tweenPosSecondStage.PlayForward();
	}
	
	private void tweenPosFinish()
	{
		tweenAlpha.PlayForward();
		if(roundTweenAlpha != null) roundTweenAlpha.PlayForward();
	}
	
	private void tweenPositionFadeFinish()
	{
		if (sprite != null)
		{
			sprite.enabled = false;
		}
		
		StartCoroutine(waitStart());
	}
	
	IEnumerator waitStart()
	{
		yield return null;
		
		if (sprite != null)
		{
			sprite.enabled = true;
		}

		if (tweenPosSecondStage != null) tweenPosSecondStage.ResetToBeginning();
		tweenAlpha.ResetToBeginning();
		if(roundTweenAlpha != null) roundTweenAlpha.ResetToBeginning();
		tweenPos.ResetToBeginning();
		Finger.transform.localScale = fingerScale;
		startTweensPosition();
	}

	
}
