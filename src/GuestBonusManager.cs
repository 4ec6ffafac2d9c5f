/*
 * Tracks a weekly reward ladder for actions done in a friend's world. Tier order, required counts
 * and rewards come from "storage" entries of type "Guests". Each Stock guest action raises the
 * count, refreshes the button view, pays out the tier just reached and saves the count to prefs.
 * Finishing the top tier starts a countdown to the end of the week; when it ends, the count
 * returns to zero. GetNearestCount also updates lastActionsCount, which reward payout and reward
 * lookup depend on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;
using Object = System.Object;

public class GuestBonusManager : MonoBehaviour
{
    private static GuestBonusManager _instance;

    /// <summary>
    /// The empty default handler makes invoking the event safe with no subscribers.
    /// </summary>
    public event Action<ButtonUpdateParametr> OnButtonViewUpdate = a => { };

    /// <summary>
    /// Time until the weekly reset, in UnixTime units, reduced by one on each Tick.
    /// </summary>
    public int TimeLeftToUpdate { get; private set; }

    /// <summary>
    /// Config order mapped to storage sid; the SortedList keeps tiers ascending, and a duplicate
    /// order throws on Add.
    /// </summary>
    private SortedList<int, int> orderAndSid;
    /// <summary>
    /// Required action count mapped to the tier's sid; two tiers with the same count throw on Add.
    /// </summary>
    private Dictionary<int, int> needActsAndSid;
    public int lastActionsCount = 0;
    public int madeActions = 0;
    private int maxActions = 0;
    private bool rewardWindowIsOpen;

    public static GuestBonusManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<GuestBonusManager>();
            }

            return _instance;
        }
    }

    /// <summary>
    /// Guest actions are counted in every world, but the button view is only built in a friend
    /// world, after the frame ends.
    /// </summary>
    private void Start()
    {
        Stock.OnGuestAction += MadeGuestClick;
        if (WorldManager.instance.worldState != WorldState.FRIEND_WORLD) return;
        StartCoroutine("WaitViewUpdate");
    }

    public void LoadRewardData()
    {
        if (WorldManager.instance.worldState != WorldState.FRIEND_WORLD) return;
        GetDataFromJson();
    }

    public void DelayedOpenInformationWindow()
    {
        Invoke("OpenInformationWindow", 0.3f);
    }

    // calls when close popup window
    public void RewardDrop()
    {
        if (rewardWindowIsOpen)
        {
            var fin = Camera.main.gameObject.transform.position + new Vector3(0, 2, 0);
            fin.z = 0;
            Treasures.instance.StartCoroutine(Treasures.instance.InstantiateBonus(GetSidCountDictionary(), fin, true));
        }

        rewardWindowIsOpen = false;
    }

    public void OpenInformationWindow()
    {
        if (!WindowManager.instance.IsWindowOpen<GuestActionRewardWindow>())
        {
            var data = new Hashtable
            {
                {"madeAct", madeActions},
                {"targAct", GetNearestCount()},
                {"lastCount", lastActionsCount},
                {"dict", orderAndSid}
            };
            WindowManager.instance.AddWindowToQueue<GuestActionRewardWindow>(WindowPriority.Normal, data);
        }
    }

    IEnumerator WaitViewUpdate()
    {
        yield return new WaitForEndOfFrame();
        UpdateButtonView();
    }

    #region Json stuff

    private void GetDataFromJson()
    {
        orderAndSid = new SortedList<int, int>();
        needActsAndSid = new Dictionary<int, int>();

        JsonData storage = GameData.instance.jsonData["storage"];
        var res = from string sid in storage.Keys where (storage[sid]["type"].ToString() == "Guests") select sid;

        foreach (string sid in res)
        {
            orderAndSid.Add(int.Parse(storage[sid]["order"].ToString()), int.Parse(sid));
        }

        foreach (var pair in orderAndSid)
        {
            needActsAndSid.Add(int.Parse(storage[pair.Value.ToString()]["count"].ToString()), pair.Value);
            if (int.Parse(storage[pair.Value.ToString()]["count"].ToString()) > maxActions)
            {
                maxActions = int.Parse(storage[pair.Value.ToString()]["count"].ToString());
            }
        }

        madeActions = (int) SaveManagerNamespace.PrefsManager.GetObj(SaveManagerNamespace.PrefsTypes.MadeGuestActions);
        int CheckPoint = (int) SaveManagerNamespace.PrefsManager.GetObj(SaveManagerNamespace.PrefsTypes.GuestTimeCheckpoint);

        // A checkpoint still in the future keeps the countdown running. An expired one resets
        // progress only if the top tier was reached.
        TimeLeftToUpdate = CheckPoint - UnixTime.instance.GetNowTime();

        if (TimeLeftToUpdate > 0)
        {
            Timer.OnTick += Tick;
        }
        else
        {
            if (madeActions >= maxActions)
            {
                madeActions = 0;
                SaveManagerNamespace.PrefsManager.SetObj(SaveManagerNamespace.PrefsTypes.GuestTimeCheckpoint, 0);
            }
        }
    }

    /// <summary>
    /// Text is capped at the target; with counts 5, 10 and 20 and 25 actions made, it shows
    /// "20/20". The sprite sid is the first key of that tier's outs.
    /// </summary>
    void UpdateButtonView()
    {
        string idSp = string.Empty;
        int count = GetNearestCount();
        int targetCount = count;

        string cur = (Mathf.Min(madeActions, count)).ToString() + "/" +
                         targetCount;

        JsonData aboutCur = GameData.instance.jsonData["storage"][needActsAndSid[GetNearestCount()].ToString()]["outs"];
        foreach (string sid in aboutCur.Keys)
        {
            idSp = sid;
            break;
        }

        ButtonUpdateParametr param =
            new ButtonUpdateParametr(){sidForSprit = int.Parse(idSp), messageText = cur};

        OnButtonUpdate(param);
    }

    private void OnButtonUpdate(ButtonUpdateParametr param)
    {
        OnButtonViewUpdate(param);
    }

#endregion

    /// <summary>
    /// Walks tiers in order and returns the first count above madeActions. With counts 5, 10 and
    /// 20, madeActions 7 returns 10 and leaves lastActionsCount at 5. With 25 made, it returns 20.
    /// </summary>
    public int GetNearestCount()
    {
        JsonData storage = GameData.instance.jsonData["storage"];
        foreach (var pair in orderAndSid)
        {
            var curTargetCount = int.Parse(storage[pair.Value.ToString()]["count"].ToString());
            if (madeActions < curTargetCount)
            {
                return curTargetCount;
            }

            lastActionsCount = curTargetCount;
        }

        return lastActionsCount;
    }

    /// <summary>
    /// Pays only when madeActions equals the tier just passed, for example 10 after reaching 10.
    /// After the top tier it sets the end-of-week checkpoint, unless an unexpired one already
    /// exists.
    /// </summary>
    private void AddRewardToStock()
    {
        if (madeActions != lastActionsCount)
        {
            return;
        }

        Stock.instance.AddAll(GetSidCountDictionary());
        
        OpenRewardWindow();

        if (madeActions != maxActions) return;

        var timeLimitation =
            (int) SaveManagerNamespace.PrefsManager.GetObj(SaveManagerNamespace.PrefsTypes.GuestTimeCheckpoint);

        if (timeLimitation < UnixTime.instance.GetNowTime())
        {
            SaveManagerNamespace.PrefsManager.SetObj(
                SaveManagerNamespace.PrefsTypes.GuestTimeCheckpoint, UnixTime.instance.GetEndOfWeek());
            TimeLeftToUpdate = (int) SaveManagerNamespace.PrefsManager.GetObj(SaveManagerNamespace.PrefsTypes.GuestTimeCheckpoint) - UnixTime.instance.GetNowTime();
            Timer.OnTick -= Tick;
            Timer.OnTick += Tick;
        }
    }

    private void OpenRewardWindow()
    {
        var window = new Hashtable()
        {
            {"madeAct", madeActions},
            {"rewardSidCount", GetSidCountDictionary()}
        };
        WindowManager.instance.AddWindowToQueue<GetGuestRewardWindow>(WindowPriority.Normal, window);
        rewardWindowIsOpen = true;
    }

    private Dictionary<int, int> GetSidCountDictionary()
    {
        var sidc = needActsAndSid[lastActionsCount];
        JsonData storage = GameData.instance.jsonData["storage"];
        var resultDict = new Dictionary<int, int>();
        foreach (string sidout in storage[sidc.ToString()]["outs"].Keys)
        {
            resultDict.Add(int.Parse(sidout), int.Parse(storage[sidc.ToString()]["outs"][sidout].ToString()));
        }

        return resultDict;
    }

    /// <summary>
    /// UpdateButtonView must run before AddRewardToStock, because its call to GetNearestCount
    /// refreshes lastActionsCount, which the payout check compares against.
    /// </summary>
    private void MadeGuestClick()
    {
        madeActions++;
        UpdateButtonView();
        AddRewardToStock();
        SaveGuestManagerPrefs();
    }

    /// <summary>
    /// The count is only written to prefs while in a friend world.
    /// </summary>
    private void SaveGuestManagerPrefs()
    {
        if (WorldManager.instance == null) return;
        if (WorldManager.instance.IsFriendWorld)
        {
            SaveManagerNamespace.PrefsManager.SetObj(
                SaveManagerNamespace.PrefsTypes.MadeGuestActions, madeActions);
        }
    }

    private void OnDisable()
    {
        Stock.OnGuestAction -= MadeGuestClick;
        SaveGuestManagerPrefs();
    }

    private void OnDestroy()
    {
        Timer.OnTick -= Tick;
    }

    /// <summary>
    /// When the countdown reaches zero, it resets progress and the checkpoint, refreshes the top
    /// panel and stops ticking.
    /// </summary>
    private void Tick()
    {
        if (TimeLeftToUpdate > 0)
        {
            TimeLeftToUpdate--;
        }
        else
        {
            madeActions = 0;
            lastActionsCount = 0;
            SaveManagerNamespace.PrefsManager.SetObj(SaveManagerNamespace.PrefsTypes.GuestTimeCheckpoint, 0);
            UpdateButtonView();
            TopPanelBridge.UIPanel.Refresh();
            Timer.OnTick -= Tick;
        }
    }

    /// <summary>
    /// True once the top tier's count has been reached.
    /// </summary>
    public bool NeedShowTimer()
    {
        return madeActions >= maxActions;
    }
}

public class ButtonUpdateParametr
{
    public int sidForSprit { get; set; }
    public string messageText { get; set; }
}
