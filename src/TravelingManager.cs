using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using SearchUnit;
using UnityEngine.SceneManagement;
using LitJson;

public class TravelingManager : MonoBehaviour
{
    public enum Event
    {
        None,
        Barrier,
        Hungry,
        Treasure
    }

    private static TravelingManager _instance;

    private const string PortalSid = "3288";

    //Save Data
    private TravelingData _travelingData;

    //Time refresh settings
    public int roadTimeToNextCheckpoint;                                       //time to reach next checkpoint. Don't save it
    private Dictionary<int, int> _lastReward;
    public int timePerOneHungerPoint;

    //Check checkpoint, hungry or obstacles event
    public int timeNextCheckpoint;                                             //Time left to reach next checkpoint. Don't save it

    //Callbacks
    public event Action<Dictionary<int, int>> OnGetCheckpoint = delegate { };
    public event Action<int, int> OnObstacle = delegate { };            //Event callback when find obstacle
    public event Action OnHungry = delegate { };                                          //Event callback when get hungry
    public event Action<int, int> OnMartinAndJaneUpdate = delegate { }; //Event callback when Martin or Jane move or get hungry
    public event Action OnStartNextCheckpoint = delegate { };           //Event callback when user ready to start next checkpoint
    public event Action<Event> OnChangeEvent = delegate { };            //Event callback when current event changes

    private Travel unit;
    private Event prevEvent;

    public static TravelingManager Instance
    {
        get
        {
            if (_instance == null)
                _instance = FindObjectOfType<TravelingManager>().GetComponent<TravelingManager>();
            return _instance;
        }
    }

    private JsonData _jsonData
    {
        get { return GameData.instance.jsonData["storage"][PortalSid]; }
    }

    public bool IsTravelingFinished()
    {
        return _travelingData.IsTravelFinished;
    }

    public TravelingData GetTravelData()
    {
        return _travelingData;
    }

    public Dictionary<int, int> GetLastReward()
    {
        return _lastReward;
    }

    #region Server Data Saving

    //Init or load data from server, find travel unit on territory save data and link events callback fo saving
    public void Load()
    {
        if (!LoadDataFromServer(ref _travelingData))
            _travelingData = new TravelingData(false);

        roadTimeToNextCheckpoint = ParseTimeToNextCheckpoint(_travelingData.currentCheckpoint);
        timePerOneHungerPoint = ParseFoodPerMeter();
        ParseRewardToNextCheckpoint(_travelingData.currentCheckpoint, out _lastReward);

        UnitsManager.instance.InvokedOnAllUnitsLoad += FindUnit;
        Timer.OnTick += CheckEvent;
    }

    private void FindUnit()
    {
        var unitSearchResult = SearchUnitModule.Instance.FindUnitFromHelp(new List<int> { int.Parse(PortalSid) });
        if (unitSearchResult != null && unitSearchResult.unit != null)
            unit = unitSearchResult.unit as Travel;
    }

    public void CheckFirstInit()
    {
        if (_travelingData == null || !_travelingData.isOpenedAlready)
        {
            int obstacleNumber;
            ParseObstacleToNextCheckpoint(_travelingData.currentCheckpoint, out obstacleNumber);
            _travelingData.Initialize(15, timePerOneHungerPoint, obstacleNumber);
            roadTimeToNextCheckpoint = ParseTimeToNextCheckpoint(_travelingData.currentCheckpoint);
        }
    }

    //Function which checks all event statuses and call callbacks for each need scripts
    public void CheckEvent()
    {
        //Invoke callback if current event is changed
        if (_travelingData.CurrentEvent != prevEvent)
        {
            prevEvent = _travelingData.CurrentEvent;
            OnChangeEvent(prevEvent);
        }
        //Invoke callback if unit exist and update info about course current event
        if (unit != null)
        {
            if (_travelingData.CurrentEvent != Event.None && !IsTravelingFinished())
                unit.SwitchIcon();
            else
                unit.HideIcon();
        }
        else
            FindUnit();
        //Don't refresh event if we in 'no event' status, or portal isn't opened yet, or travel already finished
        if (_travelingData.CurrentEvent != Event.None || !_travelingData.isOpenedAlready || _travelingData.IsTravelFinished)
            return;

        int serverTime = UnixTime.instance.GetNowTime();
        //Init variables where we keep time to next event
        timeNextCheckpoint = roadTimeToNextCheckpoint - _travelingData.roadTime + serverTime;
        int timeLeftToBarrier = _travelingData.timeToObstacle;
        int timeLeftToHunger = _travelingData.timeToHunger;

        //Check if we get hungry.... :(
        if (serverTime >= timeLeftToHunger && timeLeftToBarrier + serverTime > timeLeftToHunger && timeNextCheckpoint > timeLeftToHunger)
        {
            _travelingData.roadTime += _travelingData.timeToHunger - _travelingData.lastTimeInGame;
            _travelingData.lastTimeInGame = serverTime;
            _travelingData.hungerPoints = 0;
            _travelingData.CurrentEvent = Event.Hungry;
            OnHungry();
            UpdateMartinAndJane();
        }
        //Check if we find some obstacle
        else if (serverTime >= serverTime + timeLeftToBarrier && serverTime + timeLeftToBarrier <= timeLeftToHunger && serverTime + timeLeftToBarrier < timeNextCheckpoint)
        {
            _travelingData.roadTime += _travelingData.timeToObstacle + UnixTime.instance.GetNowTime() - _travelingData.lastTimeInGame;
            _travelingData.lastTimeInGame = serverTime;
            _travelingData.CurrentEvent = Event.Barrier;
            OnObstacle(_travelingData.currentCheckpoint, _travelingData.nextBarrierNumber);
        }
        //Check if we reached next checkpoint
        else if (serverTime >= timeNextCheckpoint && timeLeftToHunger >= timeNextCheckpoint)
        {
            _travelingData.roadTime = roadTimeToNextCheckpoint;
            _travelingData.lastTimeInGame = serverTime;
            _travelingData.CurrentEvent = Event.Treasure;
            _travelingData.IsTravelFinished = _travelingData.currentCheckpoint + 1 >= _jsonData["roadSections"].Count;
            OnGetCheckpoint(_lastReward);
        }
        //otherwise we don't have any event for this moment
        //so nothing happen
        else
        {
            _travelingData.roadTime += serverTime - _travelingData.lastTimeInGame;
            _travelingData.timeToObstacle -= serverTime - _travelingData.lastTimeInGame;

            //Update current time
            UpdateLastTime(ref _travelingData);
            //Update current food points if not in hungry event
            UpdateFoodEnergyPoints(ref _travelingData);
        }
    }

    //Set next checkpoint
    public void StartNextCheckpoint()
    {
        if (_travelingData.IsTravelFinished)
            return;

        //Close event
        if (_travelingData.CurrentEvent == Event.Barrier || _travelingData.CurrentEvent == Event.Treasure)
            _travelingData.CurrentEvent = Event.None;

        //Upgrade checkpoint and refresh time to this checkpoint
        _travelingData.currentCheckpoint++;
        int serverTime = UnixTime.instance.GetNowTime();
        _travelingData.roadTime = 0;

        //Add reward to the user stock
        Stock.instance.AddAll(_lastReward);

        //Refresh reward
        ParseRewardToNextCheckpoint(_travelingData.currentCheckpoint, out _lastReward);
        roadTimeToNextCheckpoint = ParseTimeToNextCheckpoint(_travelingData.currentCheckpoint);
        //Refresh next obstacles and update hunger time
        InitNextObstacle(ref _travelingData);
        UpdateTimeToHunger(ref _travelingData);
        UpdateLastTime(ref _travelingData);
        //If Martin or Jane arrive on checkpoint update view
        UpdateMartinAndJane();
        OnStartNextCheckpoint();
    }

    //Continue traveling, after getting some event
    public void ContinueTraveling()
    {
        if (_travelingData.CurrentEvent == Event.Barrier)
            _travelingData.CurrentEvent = Event.None;

        InitNextObstacle(ref _travelingData);
        UpdateTimeToHunger(ref _travelingData);
        UpdateLastTime(ref _travelingData);
        UpdateMartinAndJane();

        QuestManager.instance.CheckAction("travel", "pass", PortalSid);
    }

    //Eat some meal to gain energy
    public void Eat(int sid, int point)
    {
        if (_travelingData.CurrentEvent == Event.Hungry)
            _travelingData.CurrentEvent = Event.None;

        if (_travelingData.hungerPoints + point > 100)
            _travelingData.hungerPoints = 100;
        else
            _travelingData.hungerPoints += point;

        UpdateTimeToHunger(ref _travelingData);
        UpdateLastTime(ref _travelingData);
        UpdateMartinAndJane();

        QuestManager.instance.CheckAction("travel", "eat", sid.ToString());
    }

    //Set flag if user gets last reward
    public void SetLastRewardIsGotten()
    {
        _travelingData.IsLastRewardGotten = true;
        Stock.instance.AddAll(_lastReward);

        QuestManager.instance.CheckAction("travel", "end", PortalSid);
    }

    #endregion

    #region Data manipulations

    //Example of action when Martin and Jane do something. Always needs call when user do something and changes time in game
    public void UpdateMartinAndJane()
    {
        OnMartinAndJaneUpdate(_travelingData.roadTime, _travelingData.hungerPoints);
    }

    //Init number for next obstacle image (Don't modify according to the game design)
    private void InitNextObstacle(ref TravelingData travelingData)
    {
        ParseObstacleToNextCheckpoint(travelingData.currentCheckpoint, out travelingData.nextBarrierNumber, out travelingData.timeToObstacle);
    }

    //Init variable from server info
    private bool LoadDataFromServer(ref TravelingData travelingData)
    {
        if (SceneGameData.instance.UserJson.Keys.Contains("TravelingData") && SceneGameData.instance.UserJson["TravelingData"] != null)
        {
            string jsonString = SceneGameData.instance.UserJson["TravelingData"].ToJson();
            travelingData = JsonUtility.FromJson<TravelingData>(jsonString); ;
            return true;
        }
        return false;
    }

    private void UpdateLastTime(ref TravelingData travelingData)
    {
        int serverTime = UnixTime.instance.GetNowTime();
        travelingData.lastTimeInGame = serverTime;
    }

    //If we get strenght from meal do update current food points
    private void UpdateTimeToHunger(ref TravelingData travelingData)
    {
        int serverTime = UnixTime.instance.GetNowTime();
        travelingData.timeToHunger = serverTime + travelingData.hungerPoints * timePerOneHungerPoint;
    }

    //if we don't have food event on the territory update current food points
    private void UpdateFoodEnergyPoints(ref TravelingData travelingData)
    {
        if (travelingData.CurrentEvent == Event.Barrier || travelingData.CurrentEvent == Event.Treasure || travelingData.CurrentEvent == Event.Hungry)
            return;

        int serverTime = UnixTime.instance.GetNowTime();
        travelingData.hungerPoints = (travelingData.timeToHunger - serverTime) / timePerOneHungerPoint;
        UpdateMartinAndJane();
    }

    #endregion

    #region Game Config Parser

    private int ParseFoodPerMeter()
    {
        return int.Parse(_jsonData["foodpermeter"].ToString());
    }

    private int ParseTimeToNextCheckpoint(int currentCheckPoint)
    {
        return int.Parse(_jsonData["roadSections"][(currentCheckPoint + 1).ToString()]["passTime"].ToString());
    }

    private void ParseObstacleToNextCheckpoint(int currentCheckPoint, out int obstacleNumber, out int timeToObstacle)
    {
        obstacleNumber = 0;
        timeToObstacle = 0;
        JsonData list = _jsonData["roadSections"][(currentCheckPoint + 1).ToString()]["obstacleList"];
        obstacleNumber = UnityEngine.Random.Range(1, list.Count+1);
        timeToObstacle = UnityEngine.Random.Range(int.Parse(list[obstacleNumber.ToString()]["obstacleTime"]["from"].ToString()), int.Parse(list[obstacleNumber.ToString()]["obstacleTime"]["to"].ToString()));
    }

    private void ParseObstacleToNextCheckpoint(int currentCheckPoint, out int obstacleNumber)
    {
        obstacleNumber = 0;
        JsonData list = _jsonData["roadSections"][(currentCheckPoint + 1).ToString()]["obstacleList"];
        obstacleNumber = UnityEngine.Random.Range(1, list.Count + 1);
    }

    private void ParseRewardToNextCheckpoint(int targetCheckPoint, out Dictionary<int, int> reward)
    {
        reward = new Dictionary<int, int>();
        JsonData materialObj = _jsonData["locations"][(targetCheckPoint + 1).ToString()]["material"];
        foreach (string sid in materialObj.Keys)
        {
            int key = int.Parse(sid);
            int value = int.Parse(materialObj[sid].ToString());
            reward.Add(key, value);
        }
    }

    #endregion
}
