/*
 * Wraps one FX and passes on its completion. CreateFX subscribes to Finished before subclasses
 * switch the effect on. The handler unsubscribes and then raises FXFinished, so each CreateFX
 * reports at most once.
 */
using UnityEngine;
using System;

public abstract class FXArea : MonoBehaviour
{
    public FX FXObject;

    public virtual void Initialize()
    {
        FXObject.Initialize();
    }

    public virtual void CreateFX()
    {
        FXObject.Finished += new EventHandler(handleFXFinish);
    }

    private void handleFXFinish(object sender, EventArgs e)
    {
        // A new delegate for the same method and target matches the stored one, so removal works.
        FXObject.Finished -= new EventHandler(handleFXFinish);
        if (FXFinished != null)
            FXFinished(this, EventArgs.Empty);
    }

    public event EventHandler FXFinished;
}
