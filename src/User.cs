/*
 * Holds the player's level and experience thresholds, loaded from the save and from the levels
 * table in the game JSON. Leveling up grants the bonus of the level being left, moves both
 * thresholds forward, refreshes the energy limit and raises UserLvlUp. One second later a
 * coroutine tops energy up to the limit and queues the level-up window.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LitJson;

public class User : MonoBehaviour
{
    #region Events

    /// <summary>
    /// Starts with an empty handler, so raising it with no subscribers does nothing.
    /// </summary>
    public static event Action<string> UserLvlUp = (a) => { };

    #endregion

    #region Singleton

    private static User _instance;

    public static User instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<User>();
            }

            return _instance;
        }
    }

    #endregion

    #region Fields

    private const int ExperienceMaterialId = 29;
    private const int EnergyMaterialId = 28;

    public string userID;

    public int needExp,
        currentExp,
        prevNeedExp;

    public int userLevel;

    #endregion

    #region Methods

    /// <summary>
    /// prevNeedExp is set only above level 1, so at level 1 it keeps whatever value it already had.
    /// needExp comes from the current level's row.
    /// </summary>
    public void LoadLevel()
    {
        userID = SystemInfo.deviceUniqueIdentifier;
        userLevel = int.Parse(SceneGameData.instance.UserJson["levels"].ToString());
        currentExp = Stock.instance.GetMaterialCount(ExperienceMaterialId);
        GameServices.GameServiceController.SetLeaderboardProgress(LeaderboardType.Experience, currentExp);
        if (userLevel > 1)
        {
            prevNeedExp = int.Parse(GameData.instance.jsonData["levels"][userLevel - 1]["experience"].ToString());
        }

        needExp = int.Parse(GameData.instance.jsonData["levels"][userLevel]["experience"].ToString());
        Stock.instance.RefreshEnergyLimit();
    }

    public void LevelUp()
    {
        // The bonus is read before userLevel is incremented, so it belongs to the level being
        // left. Example: at level 3 the player gets levels[3] bonus, prevNeedExp takes the old
        // needExp, and needExp becomes the levels[4] experience.
        JsonData rewardData = GameData.instance.jsonData["levels"][userLevel]["bonus"];
        Dictionary<int, int> reward = rewardData.Keys.ToDictionary(int.Parse, materialSid => int.Parse(rewardData[materialSid].ToString()));
        userLevel++;
        prevNeedExp = needExp;
        needExp = int.Parse(GameData.instance.jsonData["levels"][userLevel]["experience"].ToString());
        Stock.instance.AddAll(reward);
        // The limit is refreshed before the coroutine starts, so the delayed top-up uses the new
        // limit.
        Stock.instance.RefreshEnergyLimit();
        // food to max
        StartCoroutine(ShowWindowCoroutine(userLevel, reward));
        SalesManager.Instance.UpdateOffers();
        AchivementManager.instance.CheckAction("stock", "levelup", 0, 1);
        OnUserLvlUp(userLevel.ToString());
    }

    private static IEnumerator ShowWindowCoroutine(int level, Dictionary<int, int> reward)
    {
        yield return new WaitForSeconds(1f);
        // Adds only the missing amount. For example, energy 12 with a limit of 30 adds 18, while
        // energy at or above the limit is left unchanged.
        if (Stock.instance.GetMaterialCount(EnergyMaterialId) < Stock.instance.energyLimit)
        {
            Stock.instance.Add(EnergyMaterialId,
                Stock.instance.energyLimit - Stock.instance.GetMaterialCount(EnergyMaterialId));
        }

        Hashtable table = new Hashtable()
        {
            {"bonuses", reward},
            {"level", level}
        };
        WindowManager.instance.AddWindowToQueue<LevelUpWindow>(WindowPriority.High, table);
    }

    protected virtual void OnUserLvlUp(string lvl)
    {
        var handler = UserLvlUp;
        if (handler != null)
        {
            handler(lvl);
        }

        // The server push runs after the level handlers have been called.
        SocialNetworking.instance.StartPushUserDataToServer();
    }

    private void OnDestroy()
    {
        // Clearing the cache lets the lazy getter find a new instance after this one is destroyed.
        _instance = null;
    }

    #endregion
}
