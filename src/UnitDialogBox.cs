/*
 * Drives a speech bubble for a unit. Initialize gives the text to the first UnitTipWindow under
 * the given object and starts a coroutine that reports the DialogSpawn position through the
 * position callback every frame until its timer runs out. After that, the tip window is told to
 * die. When the tip window raises its destroy event, the box clears IsInited and hands itself back
 * through released. Both callbacks must be set before Initialize is called.
 */
using UnityEngine;
using System;
using System.Collections;

public class UnitDialogBox : MonoBehaviour
{
    public Transform DialogSpawn;
    public GameObject DialogPrefab;
    [HideInInspector]
    public bool IsInited;
    public Action<UnitDialogBox> released;
    public Action<UnitDialogBox, Vector3> position;
    private UnitTipWindow tipWnd;


    public virtual void Initialize(GameObject obj, string text)
    {
        IsInited = true;
        
        position(this, transform.position);
        
        tipWnd = obj.GetComponentInChildren<UnitTipWindow>();
        
        tipWnd.SetText(text);
        tipWnd.DestroyEvent += destroyHandle;
        
        StartCoroutine("update");
    }

    IEnumerator update()
    {
        // The countdown is 1000 seconds of frame time, so the bubble follows DialogSpawn that long
        // before StartKill is called unless it is closed earlier.
        var time = 1000f;
        while (time > 0)
        {
            time -= Time.deltaTime;
            var pos = DialogSpawn.position;
            position(this, pos);
            yield return null;
        }
        tipWnd.StartKill();
    }

    /// <summary>
    /// Does nothing before Initialize has found a tip window; closing still goes through the tip
    /// window's destroy event.
    /// </summary>
    public void KillDialogManually()
    {
        if (tipWnd != null)
            tipWnd.StartKill();
    }
        

    private void destroyHandle(object sender, EventArgs e)
    {
        kill();
    }

    private void kill()
    {
        IsInited = false;
        released(this);    
    }

    // Only martin and jane uses this funciton to display their dialogs
    public void SwitchToReal()
    {
        // This only acts in the tutorial, and it prefers a TutorialMartin under the parent over a
        // TutorialJane.
        if (WorldManager.instance.worldState == WorldState.TUTORIAL)
        {
            if (transform.parent.GetComponentInChildren<TutorialMartin>())
            {
                transform.parent.GetComponentInChildren<TutorialMartin>().SwitchToReal();
            }
            else if (transform.parent.GetComponentInChildren<TutorialJane>())
            {
                transform.parent.GetComponentInChildren<TutorialJane>().SwitchToReal();
            }
        }
    }
}
