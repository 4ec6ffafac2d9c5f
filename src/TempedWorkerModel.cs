/*
 * Tracks temporary workers: each gets a saved record of its creation time and lifetime, and is
 * removed from the world once that time runs out. All instances share one static
 * AllTempedWorkersData, which loads the JSON list from prefs on first read and writes it back in
 * SaveData. Workers bought in the shop append a new record; other workers take saved records in
 * turn through the controller's shared CurID, so records are handed out in the order those workers
 * start. Each live worker checks its expiry on every Timer tick. An expired worker is deleted at
 * once if the controller reports it free, or later when its work or crafting stops.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System.Collections.Generic;
using SaveManagerNamespace;
using LitJson;
using System;

public class TempedWorkerModel : WorkerModel
{
    /// <summary>
    /// Serializable container for the saved records, plus lazy loading from prefs and saving back
    /// to them.
    /// </summary>
    [Serializable]
    public class AllTempedWorkersData
    {
        [Serializable]
        public class TempedWorkerModelDataList
        {
            public List<TempedWorkerModelData> DataList;

            /// <summary>
            /// Removal relies on reference equality, so the argument must be the same object that
            /// was added or read.
            /// </summary>
            public void RemoveDataFromList(TempedWorkerModelData inputData)
            {
                DataList.Remove(inputData);
            }

            public void AddDataToList(TempedWorkerModelData data)
            {
                if (DataList == null)
                {
                    DataList = new List<TempedWorkerModelData>();
                }
                DataList.Add(data);
            }

            /// <summary>
            /// The record is picked by the controller's shared CurID rather than by a local
            /// position; ReadNextData advances CurID after each call.
            /// </summary>
            public TempedWorkerModelData ReadNext()
            {
                if (DataList == null || DataList.Count == 0)
                {
                    return null;
                }
                else
                {
                    return DataList[WorkersController.Instance.mworkers.CurID];
                }
            }

            public int GetCount()
            {
                return DataList == null? 0 : DataList.Count;
            }
        }

        [Serializable]
        public class TempedWorkerModelData
        {
            public int CreatedTime;
            public bool NeedDelete;
            /// <summary>
            /// Lifetime added to CreatedTime to get the expiry moment; CheckForFinish compares that
            /// sum with the current time.
            /// </summary>
            public int LeftTime;

            /// <summary>
            /// Copy constructor that copies all three fields one by one.
            /// </summary>
            public TempedWorkerModelData(TempedWorkerModelData inputData)
            {
                this.CreatedTime = inputData.CreatedTime;
                this.NeedDelete = inputData.NeedDelete;
                this.LeftTime = inputData.LeftTime;
            }

            public TempedWorkerModelData()
            {

            }

            public override string ToString()
            {
                return "CreatedTime: " + CreatedTime + " NeedDelete: " + NeedDelete + " LeftTime:" + LeftTime;
            }
        }

        public TempedWorkerModelDataList DataList;

        bool ReadDataComplete = false;

        public AllTempedWorkersData()
        {

        }

        /// <summary>
        /// An empty save leaves ReadDataComplete false, so every later ReadNextData call tries to
        /// load again and DataList stays null.
        /// </summary>
        void ReadData()
        {
            string str = ReadStringSave();
            if (str == string.Empty)
            {
                return;
            }
            DataList = JsonMapper.ToObject<TempedWorkerModelDataList>(str);
            ReadDataComplete = true;
        }      

        /// <summary>
        /// Returns the JSON it stored; nothing is written when no record was ever loaded or added.
        /// </summary>
        public string SaveData()
        {
            if (DataList == null)
            {
                return string.Empty;
            }
            string str = JsonMapper.ToJson(DataList);
            SaveManagerNamespace.PrefsManager.SetObj(SaveManagerNamespace.PrefsTypes.TempedWorkers, str);
            return str;
        }

        /// <summary>
        /// Loads the saved list on first use, then hands out the record at the current CurID and
        /// moves CurID on by one.
        /// </summary>
        public TempedWorkerModelData ReadNextData()
        {
            if (!ReadDataComplete)
            {
                ReadData();
            }
            if (DataList == null)
            {
                CustomLogger.DebugLogger.Log(this, "DataList Errorr");
                return null;
            }
            TempedWorkerModelData data = DataList.ReadNext();

            WorkersController.Instance.mworkers.CurID++;

            return data;
        }


        public void AddDataToList(TempedWorkerModelData data)
        {
            if (DataList == null)
            {
                DataList = new TempedWorkerModelDataList();
            }
            DataList.AddDataToList(data);
        }
    }



    /// <summary>
    /// Prefix for a per-world prefs key built by GetCurWorldTempedWorkersName.
    /// </summary>
    public const string TEMP_DATA_PREFS = "Temped_Workers";

    int _leftTimeView = 0;
    /// <summary>
    /// The setter also refreshes the 3D label, so each assignment shows the new remaining time.
    /// </summary>
    public int leftTimeView
    {
        get
        {
            return _leftTimeView;
        }
        set
        {
            _leftTimeView = value;
            leftTimeLabel.text = _leftTimeView.ToString();
        }
    }

    public TextMesh leftTimeLabel;

    const int LIFE_TIME = 28800;

    public int cur_Life_time = LIFE_TIME;

    /// <summary>
    /// Shared by every temporary worker and created lazily in AfterStart or GetSaveData.
    /// </summary>
    private static AllTempedWorkersData AllTempData;

    public bool FromShop;

    AllTempedWorkersData.TempedWorkerModelData ModelData;

    private void InitNew()
    {
        // The new record starts with the full cur_Life_time and is added to the shared list, so
        // the next SaveData stores it.
        AllTempedWorkersData.TempedWorkerModelData newData = new AllTempedWorkersData.TempedWorkerModelData() { CreatedTime = UnixTime.instance.GetNowTime(), NeedDelete = false, LeftTime = cur_Life_time };

        gameObject.GetComponent<Slave>().lengthXwidth = new Vector2(1, 1);

        AllTempData.AddDataToList(newData);
        ModelData = newData;
    }

    private void ShowLabel()
    {
        leftTimeLabel.gameObject.SetActive(true);
        Renderer ren = leftTimeLabel.GetComponent<Renderer>();
        // A high sortingOrder within the OverUILayer sorting layer draws the label above other
        // renderers on that layer.
        ren.sortingLayerName = "OverUILayer";
        ren.sortingOrder = 65000;
    }

    /// <summary>
    /// Overrides the base hook that runs after WorkerModel.Start has registered the worker and
    /// called Init.
    /// </summary>
    protected override void AfterStart()
    {
        if (AllTempData == null)
        {
            AllTempData = new AllTempedWorkersData();
        }

        if (FromShop)
        {          
            InitNew();            
        }
        else
        {
            ModelData = AllTempData.ReadNextData();
        }

        if (ModelData != null && ModelData.NeedDelete == false)
        {
            // Only records that are not yet marked for deletion get a tick subscription; a record
            // already marked is handled by CheckForDeleteTemped.
            Timer.OnTick += TimerOnOnTick;
        }
    }

    /// <summary>
    /// Runs from the base class when isWorking turns false and when crafting stops, so an expired
    /// worker that was busy is removed then.
    /// </summary>
    protected override void CheckForDeleteTemped()
    {
        if (ModelData == null)
        {
            return;
        }
        if (ModelData.NeedDelete)
        {
            DeleteUnit();
            return;
        }
    }

    void CheckForFinish()
    {
        int createdTime = ModelData.CreatedTime;
        int nowTime = UnixTime.instance.GetNowTime();
        int leftTime = ModelData.LeftTime;


        // The assignment inside the condition refreshes the label each tick. Example: CreatedTime
        // 1000, LeftTime 28800 and now 29900 give 28800 + 1000 - 29900 = -100, so the worker
        // expires.
        if ((leftTimeView = leftTime + createdTime - nowTime) < 0)
        {
            ModelData.NeedDelete = true;
            Timer.OnTick -= TimerOnOnTick;
            // A busy worker keeps NeedDelete set and is removed later through
            // CheckForDeleteTemped.
            bool free = WorkersController.Instance.mworkers.IsFree(this);
            if (free)
            {
                DeleteUnit();
            }            
        }
    }

    void DeleteFromList()
    {
        if (AllTempData == null || AllTempData.DataList == null || ModelData == null)
        {
            return;
        }
        AllTempData.DataList.RemoveDataFromList(ModelData);
    }

    /// <summary>
    /// Removes the record, plays smoke, unregisters the worker and its world unit, then schedules
    /// object destruction after 0.1 * 20 = 2 seconds.
    /// </summary>
    void DeleteUnit()
    {
        DeleteFromList();

        Vector3 particlePos = new Vector3(0, 0.5f, 0);
        ParticleManager.instance.GenerateParticle(ParticleType.HideInSmoke, transform, particlePos);
        WorkersController.Instance.DeleteUnit(this);
        Replace rep = GetComponent<Replace>();
        WorldManager.instance.DestroyUnit(rep);
        Invoke("DeleteWorker", 0.1f * 20);
    }

    void DeleteWorker()
    {
        if (MainCameraController.instance.replaceMode)
        {
            ConfirmReplace.Close();
        }
        // The parent object is destroyed, not just this component's object.
        Destroy(transform.parent.gameObject);
    }

    void TimerOnOnTick()
    {
        // Unity's overloaded equality makes a destroyed component compare equal to null, so a
        // destroyed worker unsubscribes itself here.
        if (this == null)
        {
            Timer.OnTick -= TimerOnOnTick;
            return;
        }
        CheckForFinish();
    }

    public static string GetSaveData()
    {
        if (AllTempData == null)
        {
            AllTempData = new AllTempedWorkersData();
        }
        return AllTempData.SaveData();
    }

    /// <summary>
    /// An empty sceneName falls back to the current world, so the result is the prefix followed by
    /// that world's name.
    /// </summary>
    public static string GetCurWorldTempedWorkersName(string sceneName = "")
    {
        string prefsVal = TEMP_DATA_PREFS;
        string curWorldName = sceneName == string.Empty ? WorldManager.instance.currentWorldName : sceneName;
        prefsVal += curWorldName;
        return prefsVal;
    }

    public static string ReadStringSave()
    {        
        string str = SaveManagerNamespace.PrefsManager.GetObj(SaveManagerNamespace.PrefsTypes.TempedWorkers).ToString();

        return str;
    }
}
