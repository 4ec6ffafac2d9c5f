using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

/// <summary>
/// Lets a worker collect resources through a queue of jobs. Each click reduces the remaining
/// capacity count for that resource. If the worker is idle, the job is queued and work starts; if
/// busy, the job is queued while capacity allows. startWork peeks at the head job, teleports next
/// to the resource and starts the view's timed coroutine. The finish handler collects, dequeues the
/// head and starts the next job, or sends the worker home, which clears the queue and the capacity
/// counts. AfterStart and CheckForDeleteTemped are empty hooks that subclasses override.
/// </summary>
public class WorkerModel : MonoBehaviour
{
    Queue<WorkActionModel> workQueue;
    /// <summary>
    /// Remaining clicks per resource replace id, filled by CreateResourceCapacity and reset in
    /// ReturnHome.
    /// </summary>
    Dictionary<int, int> resCapacity;
    WorkActionModel curWorkAction;

    Replace rep;
    WorkerView vworker;

    bool _isWorking = false;
    /// <summary>
    /// The setter also updates the shared stop button, which stays visible while this worker or the
    /// controller reports work. Clearing the flag calls the CheckForDeleteTemped hook.
    /// </summary>
    public bool isWorking
    {
        get
        {
            return _isWorking;
        }
        set
        {
            _isWorking = value;
            bool _isCraftingRecipe = WorkersController.Instance.mworkers.IsWorking();
            WorkerView.ShowHideStopButton(_isWorking || _isCraftingRecipe);
            if (!_isWorking)
            {
                CheckForDeleteTemped();
            }
        }
    }

    public bool isCraftingRecipe { get; private set; }

    public string sid;
    public bool slave;

    /// <summary>
    /// Registration with the controller comes before Init, and AfterStart runs last so subclasses
    /// see a fully set up worker.
    /// </summary>
    private void Start()
    {
        WorkersController.Instance.mworkers.AddWorker(this, slave);
        Init();
        AfterStart();
    }

    protected virtual void AfterStart()
    {
    
    }

    protected virtual void CheckForDeleteTemped()
    {

    }

    public void Init()
    {
        rep = GetComponent<Replace>();
        vworker = GetComponent<WorkerView>();
        Rep_completeInit(this, null);
    }

    Island nativeIsland;

    /// <summary>
    /// Records the island the worker starts on; ReturnHome sends the worker back there.
    /// </summary>
    private void Rep_completeInit(object sender, EventArgs e)
    {
        nativeIsland = rep.unitIsland;
    }

    /// <summary>
    /// A null queue is created and accepted at once. Otherwise queued jobs on units with the same
    /// replace id are counted, and one more is allowed below res.capacity (capacity 3 with two
    /// queued gives 2 &lt; 3, so true).
    /// </summary>
    bool isCanAddWorkQueue(Unit res)
    {
        Replace replaceInput = res.GetComponent<Replace>();

        if(workQueue == null)
        {
            workQueue = new Queue<WorkActionModel>();
            return true;
        }

        bool result = false;

        int resCapacity = res.capacity;       

        int curBranches = workQueue.Where(curQuee => curQuee._resource != null).Select(curQuee => curQuee._resource).Select(curResource => curResource.GetComponent<Replace>()).Where(curReplace => curReplace.id == replaceInput.id).Count();

        if (curBranches < resCapacity)
        {
            result = true;
        }

        return result;
    }

    public void ResourceClick(Resource res)
    {
        // Runs before the capacity check, so the remaining count shown on the resource drops even
        // when the job is then refused.
        CreateResourceCapacity(res);
        WorkActionModel model = new WorkActionModel(res, this);
        if (isWorking)
        {
            if (workQueue == null)
            {
                workQueue = new Queue<WorkActionModel>();
            }
            if (isCanAddWorkQueue(res))
            {
                workQueue.Enqueue(model);
            }
        }
        else
        {
            if (workQueue == null)
            {
                workQueue = new Queue<WorkActionModel>();
            }
            workQueue.Enqueue(model);
            startWork();
        }
    }

    public bool CanWork()
    {
        return false;
    }

    /// <summary>
    /// The head job stays in the queue while it runs; the finish handler dequeues it. A missing
    /// resource, or one whose RequiredForCollect check fails, sends the worker home and clears the
    /// whole queue.
    /// </summary>
    public void startWork()
    {
        if (rep == null)
        {
            return;
        }
        rep.isStatic = true;
        if (workQueue.Count > 0)
        {
            curWorkAction = workQueue.Peek();
            if (curWorkAction._resource != null && curWorkAction._resource.RequiredForCollect(slave))
            {
                curWorkAction._resource.IsHandling = true;
                isWorking = true;
                CharTeleport();
            }
            else
            {
                ReturnHome();
            }
        }
        else
        {
            ReturnHome();
        }

    }
    void CharTeleport()
    {
        if (curWorkAction == null)
        {
            return;
        }
        Resource res = curWorkAction._resource;
        Replace repRes = res.GetComponent<Replace>();
        
        if (repRes == null)
        {
            return;
        }

        // The worker stands one cell right and one cell down from the resource: a resource at
        // (5,5) puts it at (6,4).
        Vector2 pointInGrid = repRes.positionInGrid;
        pointInGrid.x++;
        pointInGrid.y--;
        if (rep != null)
        {
            rep.SetToPosition(pointInGrid, repRes.unitIsland);
            if (WorldManager.instance.IsWeather)
            {
                // In weather mode the worker takes the resource's depth so both are drawn at the
                // same z.
                rep.transform.position = new Vector3(rep.transform.position.x, rep.transform.position.y, res.transform.position.z);
            }
        }
        StartWorkWaiting();
    }

    void StartWorkWaiting()
    {
        Resource res = curWorkAction._resource;
        if (res == null)
        {
            return;
        }
        vworker.StartCoroutine(vworker.WorkCoroutine(res));
        // The handler removes itself on entry, so each subscription serves exactly one work cycle.
        vworker.workFinish += Vworker_workFinish;
    }

    void Vworker_workFinish(object sender, EventArgs e)
    {
        vworker.workFinish -= Vworker_workFinish;



        if (curWorkAction != null)
        {
            Resource res = curWorkAction._resource;

            if (res != null)
            {
                // Collect reports whether the resource is used up; only then is the controller
                // told the work finished successfully.
                bool isFinish = curWorkAction._resource.Collect(slave);

                if (isFinish)
                {
                    WorkersController.Instance.mworkers.finishWorkWithResource(this, true);
                }
                // The hand resource also gets its counter refreshed from the remaining capacity
                // stored for its id.
                if (res.replace.id == Resource.ResourceHand.replaceID && resCapacity.ContainsKey(res.replace.id))
                {
                    int curRes = resCapacity[res.replace.id];
                    vworker.UpdateResHand(res, curRes);
                }

                curWorkAction = null;
                res.IsHandling = false;

                //qeust
                QuestManager.instance.CheckAction("techno", "auto", res.sid);

                if (workQueue != null && workQueue.Count > 0)
                {
                    // Removes the job that just finished, so startWork peeks at the following one.
                    workQueue.Dequeue();
                    startWork();
                }
                else
                {
                    ReturnHome();
                }
            }
            else
            {
                WorkersController.Instance.mworkers.finishWorkWithResource(this, false);
                if (workQueue.Count > 0)
                {
                    // When the resource has gone, the next job is taken off the queue and passed
                    // back through this handler.
                    curWorkAction = workQueue.Dequeue();
                    Vworker_workFinish(null, null);
                }
                else
                {
                    ReturnHome();
                }
            }
        }
        else
        {
            ReturnHome();
        }

    }

    /// <summary>
    /// Undoes startWork: frees movement, resets the animator, puts the worker back on its own grid
    /// cell and native island, and drops all queued jobs and capacity counts. Setting isWorking
    /// false comes last.
    /// </summary>
    void ReturnHome()
    {
        if (rep != null)
        {
            rep.isStatic = false;
            WorkerView.ResetAnim(vworker.anim);
            rep.SetToPosition(rep.positionInGrid, nativeIsland);
        }
        vworker.FinishWork();
        WorkersController.Instance.mworkers.finishWorkWithResource(this, false);
        if (workQueue == null)
        {
            workQueue = new Queue<WorkActionModel>();
        }
        workQueue.Clear();
        resCapacity = new Dictionary<int, int>();
        isWorking = false;
    }

    void CreateResourceCapacity(Resource resource)
    {
        if (resCapacity == null)
        {
            resCapacity = new Dictionary<int, int>();
        }
        // Existing counts are first limited to the current capacity, then reduced without going
        // below zero. With capacity 3, successive clicks leave 2, 1, 0, 0.
        if (resCapacity.ContainsKey(resource.replace.id))
        {
            if (resCapacity[resource.replace.id] > resource.capacity)
            {
                resCapacity[resource.replace.id] = resource.capacity;
            }
            if (resCapacity[resource.replace.id] > 0)
            {
                resCapacity[resource.replace.id]--;
            }
        }
        else
        {
            resCapacity.Add(resource.replace.id, resource.capacity - 1);
        }
        vworker.CreateResourceTextCount(resource, resCapacity[resource.replace.id]);
    }

    public void StopAllWorkActions()
    {
        // Unsubscribing first means a work coroutine that is still running no longer drives the
        // job chain when it ends.
        vworker.workFinish -= Vworker_workFinish;
        ReturnHome();
        if (resCapacity == null)
        {
            resCapacity = new Dictionary<int, int>();
        }
        resCapacity.Clear();
    }

    void UpdateNativeIsland()
    {
        if (rep != null)
        {
            nativeIsland = rep.unitIsland;
        }
    }

    public void StartWorkWithReceipe(Unit unit, int posNumber)
    {
        isCraftingRecipe = true;
        vworker.StartCreateReceipe(unit, posNumber);
        rep.isStatic = true;
    }

    /// <summary>
    /// The temporary-worker check runs before the view stops the craft animation.
    /// </summary>
    public void StopCreateReceipe()
    {
        isCraftingRecipe = false;
        CheckForDeleteTemped();
        vworker.StopCreateReceipe();
        rep.isStatic = false;
    }
}
