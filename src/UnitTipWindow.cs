/*
 * A tip window that caches its TweenAlpha and TweenScale components in Start and removes itself
 * through DestroyTip when StartKill is called.
 */
using UnityEngine;

public class UnitTipWindow : LitheWindow {
    protected TweenAlpha tweenAlpha;
    protected TweenScale tweenScale;

    private void Start() {
        tweenAlpha = GetComponent<TweenAlpha>();
        tweenScale = GetComponent<TweenScale>();
    }

    public virtual void StartKill() {
        DestroyTip();
    }
}
