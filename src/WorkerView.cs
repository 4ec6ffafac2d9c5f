using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

/// <summary>
/// Plays a worker's visible actions: walking, per-tool work animations, a progress bar and the
/// shared stop button. WorkCoroutine fills the bar over workTime seconds and then raises
/// workFinish, which WorkerModel uses to move to its next job. Crafting picks one of two work
/// animations and places the worker next to the crafted unit. ResetAnim brings every bool, float
/// and int animator parameter back to its default before a new one is set, so only one action flag
/// is on.
/// </summary>
public class WorkerView : MonoBehaviour
{
    /// <summary>
    /// Starts with an empty handler, so raising the event with no subscribers does not throw.
    /// </summary>
    public event EventHandler<EventArgs> workFinish = (a, b) => { };

    [SerializeField]
    private Vector3 progBarPosition;
    private ProgressBar progresBar;
    private Walk walk;
    private Resource _res;
    public Animator anim { get; private set; }

    string curAnimName;

    const float workTime = 1f;
    const string WorkAnimationName1 = "Work1";
    const string WorkAnimationName2 = "Work2";

    private void Start()
    {
        AddProgressBar();
        anim = GetComponent<Animator>();
        walk = GetComponent<Walk>();
        ShowHideStopButton(false);
    }

    public static GameObject stopButton;

    /// <summary>
    /// Progress is elapsed frame time divided by workTime; the loop yields at least once before
    /// raising the event.
    /// </summary>
    public IEnumerator WorkCoroutine(Resource res)
    {
        _res = res;
        StartWork();
        float currentTime = 0f;

        while (currentTime < workTime)
        {
            currentTime += Time.deltaTime;
            if (progresBar != null)
            {
                progresBar.SetProgress(currentTime/workTime);
            }
            yield return null;
        }

        workFinish(this, EventArgs.Empty);
    }

    void AddProgressBar()
    {
        if (progresBar != null)
        {
            return;
        }
        // Created once per view and attached as a child at progBarPosition, so it moves with the
        // worker.
        GameObject progBar = (GameObject)Instantiate(PrefabsManager.instance.progressBarSample);
        progBar.transform.parent = gameObject.transform;
        progBar.transform.localPosition = progBarPosition;
        progresBar = progBar.GetComponent<ProgressBar>();
    }

    /// <summary>
    /// Returns the animator bool parameter for the resource's tool; unmatched values fall back to
    /// "Gather".
    /// </summary>
    string getAnimationName(Resource res)
    {
        switch (res.collectInstrument)
        {
            case Resource.CollectInstrument.Axe: return "Timber";
            case Resource.CollectInstrument.Pick: return "Mining";
            case Resource.CollectInstrument.Sickle: return "Cut";
            case Resource.CollectInstrument.Collect: return "Take";
            case Resource.CollectInstrument.Gather: return "Gather";
        }
        return "Gather";
    }

    public static void ResetAnim(Animator anim)
    {
        // Trigger parameters are skipped; only bool, float and int values are reset to their
        // defaults.
        AnimatorControllerParameter[] acps = anim.parameters;
        foreach (AnimatorControllerParameter acp in acps)
        {
            switch (acp.type)
            {
                case AnimatorControllerParameterType.Bool:
                    {
                        anim.SetBool(acp.name, acp.defaultBool);
                        break;
                    }
                case AnimatorControllerParameterType.Float:
                    {
                        anim.SetFloat(acp.name, acp.defaultFloat);
                        break;
                    }
                case AnimatorControllerParameterType.Int:
                    {
                        anim.SetInteger(acp.name, acp.defaultInt);
                        break;
                    }
            }
        }
    }

    void StartWork()
    {
        if (walk != null)
        {
            walk.StopWalk();
        }
        curAnimName = getAnimationName(_res);
        if (anim != null)
        {
            ResetAnim(anim);
            anim.SetBool(curAnimName, true);
        }
        if (progresBar != null)
        {
            progresBar.gameObject.SetActive(true);
        }
        // Resetting the scale to 1 removes any horizontal flip left from an earlier action.
        transform.localScale = new Vector3(1, 1, 1);   
    }

    public void CreateResourceTextCount (Resource resource, int capacity)
    {
        // Converts the remaining count into a used count: capacity 3 with 1 remaining calls
        // CreateHand(2, 3).
        resource.CreateHand(resource.capacity - capacity, resource.capacity);
    }

    public void UpdateResHand(Resource resource, int capacity)
    {
        Resource.ResourceHand.UpdateCapacity(resource.capacity - capacity, resource.capacity);
    }

    public void FinishWork()
    {
        walk.StartWalk();
        _res = null;
        if (progresBar != null)
        {
            progresBar.gameObject.SetActive(false);
        }
    }

    public bool NeedTeleport(Vector2 targetPoint)
    {
        ResetAnim(anim);
        return !walk.IsPointNear(targetPoint);
    }

    public static void ShowHideStopButton(bool showHide)
    {
        // Any exception while finding or toggling the button is swallowed, so callers such as the
        // isWorking setter always carry on.
        try
        {
            if (stopButton == null)
            {
                stopButton = TopPanelBridge.UIPanel.GetStopButton();
            }
            // The button is toggled only when its state actually changes.
            if (stopButton.activeSelf != showHide)
            {
                stopButton.SetActive(showHide);
            }
        }
        catch 
        {
        
        }

    }

    //CRAFT

    void TeleportToUnit(Unit unit, int posNumber)
    {
        Replace myRep = GetComponent<Replace>();
        Replace unitRep = unit.GetComponent<Replace>();

        if (myRep == null)
        {
            return;
        }
        if (unitRep == null)
        {
            return;
        }

        // Starts at the unit's grid position plus its size; posNumber 0 steps one cell left and 1
        // steps two cells down. A unit at (4,4) of size (2,2) gives (5,6) or (6,4).
        Vector2 posInGrid = unitRep.positionInGrid + unit.lengthXwidth;
        switch (posNumber)
        {
            case 0: posInGrid.x--; break;
            case 1: posInGrid.y -= 2; break;
        }
        myRep.SetToPosition(posInGrid, unitRep.unitIsland);
    }

    /// <summary>
    /// One generator shared by all views, created on first craft.
    /// </summary>
    static System.Random random;

    public void StartCreateReceipe(Unit unit, int posNumber)
    {
        if (random == null)
        {
            random = new System.Random();
        }

        int randNum = random.Next(2);

        curAnimName = randNum == 0 ? WorkAnimationName1 : WorkAnimationName2;
        if (anim == null)
        {
            // Without an animator the method returns before teleporting or stopping the walk.
            return;
        }
        ResetAnim(anim);
        anim.SetBool(curAnimName, true);
        TeleportToUnit(unit, posNumber);

        Replace.ScaleX(this.transform, true);
        walk.StopWalk();
    }

    public void StopCreateReceipe()
    {
        if(anim == null)
        {
            return;
        }
        ResetAnim(anim);
        walk.StartWalk();
    }
}
