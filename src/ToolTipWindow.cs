/*
 * A tooltip that lives for lifeTime seconds, wraps its text at spaces, then fades out while
 * growing and destroys itself. A full click during its lifetime, or disabling it, removes it at
 * once.
 */
using System;
using UnityEngine;
using System.Collections;

public class ToolTipWindow : LitheWindow
{
    public float lifeTime;
    public int maxCharInLine;
    protected TweenAlpha tweenAlpha;
    protected TweenScale tweenScale;

    /// <summary>
    /// Runs as a coroutine. A press followed by a release during the lifetime destroys the object
    /// at once; when the time runs out, StartTweens begins the fade.
    /// </summary>
    private IEnumerator Start()
    {
        this.tweenAlpha = GetComponent<TweenAlpha>();
        this.tweenScale = GetComponent<TweenScale>();
        bool click = false;
        while (this.lifeTime > 0)
        {
            if (Input.GetMouseButtonDown(0))
            {
                click = true;
            }
            else if (Input.GetMouseButtonUp(0) && click)
            {
                UnityEngine.Object.Destroy(base.gameObject);
            }
            this.lifeTime -= Time.deltaTime;
            yield return null;
        }
        this.StartTweens();
    }

    /// <summary>
    /// Counts characters and, at each multiple of maxCharInLine, replaces the last space seen with
    /// a newline and continues from there. With 10 and "aaaa bbbb cccc", at i 10 the space at 9
    /// becomes a newline, giving "aaaa bbbb\ncccc".
    /// </summary>
    public override void SetText(String text)
    {
        int lastSpacePos = 0, charNum = 0;
        // Keeps the modulo divisor at least 1.
        maxCharInLine = Math.Max(maxCharInLine, 1);
        for(int i = 0; i < text.Length; ++i)
        {
            if (text[i] == ' ')
                lastSpacePos = i;
            if ((charNum % maxCharInLine) == 0 && lastSpacePos > 0)
            {
                text = text.Remove(lastSpacePos,1);
                text = text.Insert(lastSpacePos, "\n");
                i = lastSpacePos;
                lastSpacePos = 0;
            }
            charNum++;
        }
        base.SetText(text);
    }

    public override void DestroyTip()
    {
        base.DestroyTip();
        GameObject.Destroy(base.gameObject);
    }

    /// <summary>
    /// Fades alpha from its configured end value to 0 while scaling from 1 to 1.3, and destroys the
    /// tip when the alpha tween finishes. Without both tweens it is destroyed at once.
    /// </summary>
    public virtual void StartTweens()
    {
        if (this.tweenAlpha != null && this.tweenScale != null)
        {
            this.tweenAlpha.from = this.tweenAlpha.to;
            this.tweenAlpha.to = 0;
            this.tweenAlpha.ResetToBeginning();
            this.tweenAlpha.onFinished.Add(new EventDelegate(this, "DestroyTip"));
            this.tweenScale.from = new Vector3(1, 1);
            this.tweenScale.to = new Vector3(1.3f, 1.3f);
            this.tweenScale.ResetToBeginning();
            this.tweenAlpha.PlayForward();
            this.tweenScale.PlayForward();
        }
        else
        {
            this.DestroyTip();
        }
    }

    protected virtual void OnDisable()
    {
        this.DestroyTip();
    }
}
