/*
 * Places an arrow marker either beside a target transform or at a world point and shakes it with
 * an iTween punch on x; Stop removes the tween and parks the arrow off-screen.
 */
using System.Collections;
using UnityEngine;

public class MarkArrow : Cloud
{
    Transform thisTransform;

    protected override void Start()
    {
        thisTransform = transform;
    }

    /// <summary>
    /// Parenting to the target first reads targetLocalPosition in the target's space; moving the
    /// arrow to the target's parent keeps that world position and makes it a sibling of the target.
    /// </summary>
    public void Initialization(Transform targetTranfsorm, Vector3 targetLocalPosition)
    {
        thisTransform = transform;
        thisTransform.parent = targetTranfsorm;
        thisTransform.localPosition = targetLocalPosition;
        thisTransform.parent = targetTranfsorm.parent;
        thisTransform.localEulerAngles = new Vector3(-30.0f, 0.0f, 90.0f);
        PunchPosition();
    }

    /// <summary>
    /// The position is set in world space; this variant doubles the size and calls Stop after 3
    /// seconds through Invoke.
    /// </summary>
    public void InitializationArrow(Vector3 targetLocalPosition)
    {
        thisTransform = transform;
        thisTransform.position = targetLocalPosition;
        thisTransform.localEulerAngles = new Vector3(-20.0f, 0.0f, 90.0f);
        PunchPosition();
        Resize(2.0f);
        Invoke("Stop", 3.0f);
    }

    public void StartPunchArrow(bool looping = false)
    {
        PunchPosition(looping);
    }

    /// <summary>
    /// With looping, onComplete names this method, so iTween calls it again after each punch ends.
    /// </summary>
    private void PunchPosition(bool looping = false)
    {
        Hashtable data = new Hashtable();
        data.Add("x", 1);
        data.Add("looptype", iTween.LoopType.loop);
        data.Add("time", 3.0f);
        if (looping)
            data.Add("onComplete", "PunchPosition");
        iTween.PunchPosition(this.gameObject, data);
    }

    public void Stop()
    {
        Destroy(GetComponent<iTween>());
        thisTransform.parent = null;
        thisTransform.localPosition = new Vector3(100, 100, 0);
    }
}
