/*
 * Gathers every kind of player progress into one dictionary keyed by save name, serializes it to
 * JSON and stores it in preferences when the app quits or goes to background. SaveUserData is the
 * single entry point. It refuses to save during the tutorial or after a failed load, optionally
 * merges unit data, and stores the current world's unit changes. It then builds the record through
 * GenerateSaveDic, which walks every UserSaveType value and asks GetObjectForSave for the matching
 * live object. The record must pass IsUserStockCorrect before it is written, and the quit and
 * pause handlers call Wigwam.SaveData only after SaveUserData reports true.
 */
using System;
using System.Collections.Generic;
using CustomLogger;
using Newtonsoft.Json;
using UnityEngine;
using DebugLogger = CustomLogger.DebugLogger;
using SaveManagerNamespace;
using UserSaveExtensions;

public class SaveManager : MonoBehaviour
{

    /// <summary>
    /// Cached singleton, filled lazily by the instance getter.
    /// </summary>
    private static SaveManager _instance;

    public static SaveManager instance
    {
        get
        {
            // Searches the scene only on first use or once the cached component is destroyed,
            // since Unity's overloaded null check treats a destroyed object as null; if no
            // SaveManager exists the getter returns null.
            if (_instance == null)
            {
                _instance = FindObjectOfType<SaveManager>();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Quit and pause share one save path, and Wigwam.SaveData runs only when SaveUserData returns
    /// true.
    /// </summary>
    private void OnApplicationQuit()
    {
        if (SaveUserData())
        {
            Wigwam.SaveData();
        }
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // Unity passes true when the app goes to background and false when it resumes; only the
        // move to background saves.
        if (pauseStatus)
        {
            if (SaveUserData())
            {
                Wigwam.SaveData();
            }
        }
    }

    /// <summary>
    /// Save to all data to PlayerPrefs  
    /// </summary>
    public bool SaveUserData(bool needMergeUnits = false)
    {
        // Returns false when nothing was written because of the tutorial, a failed load, a failed
        // unit merge or a failed stock check. When an exception is caught it is sent to the server
        // and the load is marked as failed, so every later call stops at the load check below.
        try
        {
            // In the tutorial every stored preference is wiped instead of saved, so a tutorial
            // session leaves no progress behind.
            if (WorldManager.instance.IsTutorial)
            {
                PlayerPrefs.DeleteAll();
                return false;
            }

            // After a failed load the in-memory state may be incomplete, and writing it would
            // overwrite the stored progress, so the save is skipped.
            if (!LoadManager.LoadCompletedWithoutErrors)
            {
                return false;
            }

            // World unit changes are stored only outside a friend's world; the user record below
            // is written in both cases.
            if (!WorldManager.instance.IsFriendWorld)
            {
                bool unitMergeSuccess = true;
                // needMergeUnits asks WorldManager to merge unit data first, and a failed merge
                // aborts the whole save before anything is stored.
                if (needMergeUnits)
                {
                    unitMergeSuccess = WorldManager.instance.MergeUnitData();
                }

                if (!unitMergeSuccess)
                {
                    Debug.LogError("Save was not written");
                    return false;
                }

                
                // The current scene's unit changes go into preferences under CurrentSceneChanges
                // as their own JSON string, separate from the user record.
                var currentJson = JsonConvert.SerializeObject(WorldManager.instance.helper.CurrentUnitChanges);
                PrefsManager.SetObj(PrefsTypes.CurrentSceneChanges, currentJson);
                var count = WorldManager.instance.helper.CurrentUnitChanges.Count;
                WriteFile("SAVE_WORLD", currentJson);
            }
            // The user record is built after the world changes are stored, so a failed stock check
            // still leaves those world changes written.
            var saveDic = GenerateSaveDic();

            var json = JsonConvert.SerializeObject(saveDic);

            // A failed check stops before the user record and the daily quest, friend and travel
            // data are written.
            if (!IsUserStockCorrect(json))
            {
                Debug.LogError("Save was not written");
                return false;
            }

            PrefsManager.SetObj(PrefsTypes.User, json);
            WriteFile("USER_SAVE", json);

            DailyQuestManager.instance.SaveToPrefs();
            FriendsManager.instance.SaveFriendData();

            // The world to return to is remembered only when a world change is pending and the
            // player is not on a friend's island.
            if (!string.IsNullOrEmpty(TravelManager.instance.ChangeWorldSid) && !FriendData.instance.isFriendIsland())
            {
                PrefsManager.SetObj(PrefsTypes.LastSceneName, TravelManager.instance.ChangeWorldSid);
            }

            // PlayerPrefs writes to disk on a normal quit; Save flushes now, so the data is on
            // disk while the app sits in background.
            PlayerPrefs.Save();
        }
        catch (Exception e)
        {
            ActionsFromServer.SendErrorToServer(e);
            LoadManager.LoadCompletedWithoutErrors = false;
            return false;
        }
        return true;
    }

    /// <summary>
    /// Parses the serialized record back with LitJson and checks the stock entry under key "29":
    /// for {"stock":{"29":5}} it returns true, while for {"stock":{"29":0}} the value prints as "0"
    /// and the save is refused.
    /// </summary>
    private bool IsUserStockCorrect(string str)
    {
        var jobSave = LitJson.JsonMapper.ToObject(str);
        var unitBeforeMerge = jobSave["stock"]["29"].ToString();
        if (jobSave["stock"]["29"].ToString() == "0")
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Adds one entry per UserSaveType value, keyed by its save name, so the record's top-level
    /// keys follow the enum. Two values that share a save name would make Add throw, which aborts
    /// the save.
    /// </summary>
    private Dictionary<string, object> GenerateSaveDic()
    {
        var saveDic = new Dictionary<string, object>();

        var list = Enum.GetValues(typeof(UserSaveExtensions.UserSaveType));

        foreach (var value in list)
        {
            var type = (UserSaveExtensions.UserSaveType) value;

            var currentTypeStr = type.GetSaveName();
            var currentObj = GetObjectForSave(type);

            saveDic.Add(currentTypeStr, currentObj);
        }

        return saveDic;
    }

    public static void WriteFile(string path, string text)
    {
    }

    /// <summary>
    /// Maps each save type to the object that holds that progress; Json.NET serializes the result
    /// afterwards. Every UserSaveType value needs a case here, because the default logs and throws,
    /// and SaveUserData's catch then marks the load as failed.
    /// </summary>
    public object GetObjectForSave(UserSaveExtensions.UserSaveType type)
    {
        switch (type)
        {

            // Stock and island stock come from the same Stock source, read for the main world and
            // the treasure world.
            case UserSaveExtensions.UserSaveType.Stock:
                return Stock.instance.GetStockByWorldState(WorldState.MAIN_WORLD);
            case UserSaveExtensions.UserSaveType.IslandStock:
                return Stock.instance.GetStockByWorldState(WorldState.TREASURE_WORLD);
            case UserSaveExtensions.UserSaveType.UpdateUnits:
                return UpdateUnitsSpawner.UpdateUnitsData;
            case UserSaveExtensions.UserSaveType.Shop:
                return SceneGameData.instance.ShopItemsData;
            case UserSaveExtensions.UserSaveType.ShipHold:
                return SceneGameData.instance.shipSidAndCount.GetDictionary(false);
            case UserSaveExtensions.UserSaveType.HoldLevel:
                return SceneGameData.instance.backPackLevel;
            case UserSaveExtensions.UserSaveType.OpenZones:
                return WorldManager.instance.openZones;
            case UserSaveExtensions.UserSaveType.Levels:
                return User.instance.userLevel;
            case UserSaveExtensions.UserSaveType.Quests:
                return QuestManager.instance.questDataDictionary;
            case UserSaveExtensions.UserSaveType.Achivements:
                return AchivementManager.instance.achivements;
            case UserSaveExtensions.UserSaveType.Actions:
                return SalesManager.Instance._actionsArchive;
            case UserSaveExtensions.UserSaveType.Sales:
                return SalesManager.Instance._salesArchive;
            case UserSaveExtensions.UserSaveType.Bigsale:
                return SalesManager.Instance._bigsaleArchive;
            case UserSaveExtensions.UserSaveType.Bulks:
                return SalesManager.Instance._bulksArchive;
            case UserSaveExtensions.UserSaveType.Energy:
                return EnergyManager.instance.lastGetTime;
            case UserSaveExtensions.UserSaveType.IsTutorial:
                // Saved as a flag computed from the world state rather than from a stored field.
                return WorldManager.instance.worldState == WorldState.TUTORIAL;
            case UserSaveExtensions.UserSaveType.CalendarGifts:
                return CalendarWindowController.GetCalendarDataToSave();
            case UserSaveExtensions.UserSaveType.Floors:
                return FloorsManager.GetAllFloorsData();
            case UserSaveExtensions.UserSaveType.CollectedReward:
                return CalendarWindowController.GetRewardDataToSave();
            case UserSaveExtensions.UserSaveType.OpenedChapter:
                return QuestManager.instance.GetChapterDataToSave();
            case UserSaveExtensions.UserSaveType.ShowRateWind:
                return NotificationManager.instance.GetRateShow();
            case UserSaveExtensions.UserSaveType.ShowFbWind:
                return NotificationManager.instance.GetFBShow();
            case UserSaveExtensions.UserSaveType.NewUpdateQuests:
                return QuestManager.instance.GetNewQuests();
            case UserSaveExtensions.UserSaveType.FriendsWorkersHire:
                return FriendsWorkersHire.Instance.FriendsData;
            case UserSaveExtensions.UserSaveType.TradeOrder:
                return TradeOrderManager.instance.TradeOrderData;
            case UserSaveExtensions.UserSaveType.MBox:
                return MBoxManager.instance.GetChestData();
            case UserSaveExtensions.UserSaveType.Barter:
                return BarterManager.instance.BarterData;
            case UserSaveExtensions.UserSaveType.UnityAds:
                return UnityAdsManager.Instance.GetSaveData();
            // Mine keeps its key in the record but always stores null.
            case UserSaveExtensions.UserSaveType.Mine:
                return null;
            case UserSaveExtensions.UserSaveType.Mine1:
                return EventsManager.Instance.GetSaveData();
            case UserSaveExtensions.UserSaveType.CurrentOrderData:
                return IAPNative.Instance.CurrentOrderData;
            case UserSaveExtensions.UserSaveType.TraderItems:
                return EventsManager.Instance.traderItems;
            case UserSaveExtensions.UserSaveType.Leaderboards:
                return LeaderBoardSaveManager.leaderboardSaves;
            case UserSaveExtensions.UserSaveType.TravelingData:
                return TravelingManager.Instance.GetTravelData();
            case UserSaveExtensions.UserSaveType.RateTime:
                return NotificationManager.instance.timeForRateWindow;
            case UserSaveExtensions.UserSaveType.EnergyAdsTimer:
                return UnityAdsManager.Instance.lastEnergyAdsShowTime;
            case UserSaveExtensions.UserSaveType.StarMGPoints5:
                return EventsManager.Instance.starMGPoints;
            case UserSaveExtensions.UserSaveType.StarMGRewards5:
                return EventsManager.Instance.starMGrewardSave;
            case UserSaveExtensions.UserSaveType.StarMGFirstInit5:
                return EventsManager.Instance.starMGIsInit;
            case UserSaveExtensions.UserSaveType.ChemicalLaboratory:
                return EventsManager.Instance.ChemicalLaboratorySave;
            case UserSaveExtensions.UserSaveType.PetMaterialData:
                return EventsManager.Instance.petMaterialData;
            default:
                DebugLogger.Log(this, "Need Add Returned Obj in SaveManager - GetObjectForSave", LogColor.red);
                throw new ArgumentOutOfRangeException("type", type, null);
        }
    }
}
