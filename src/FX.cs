/*
 * Base for a switchable effect. Subclasses override the hooks, and SwitchOff raises Finished, so
 * an override must call the base to report completion.
 */
using UnityEngine;
using System;

public class FX : MonoBehaviour
{
    public bool IsPlaying;

    public virtual void Initialize()
    {

    }

    public virtual void SwitchOn()
    {
    }

    public virtual void SwitchOff()
    {
        if (Finished != null)
            Finished(this, EventArgs.Empty);
    }

    public event System.EventHandler Finished;

}
