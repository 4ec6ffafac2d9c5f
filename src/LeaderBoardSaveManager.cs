/*
 * Keeps leaderboard counters in a string dictionary keyed by each LeaderboardType's integer value.
 * The data is loaded once from the user JSON, or else set to zero for every given type, and
 * GetData turns it back into typed integers.
 */
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;

public static class LeaderBoardSaveManager
{
    /// <summary>
    /// Null until LoadDataFromServer or ResetData fills it; SetValue needs it filled first.
    /// </summary>
    public static Dictionary<string, string> leaderboardSaves;

    public static void CheckData(Dictionary<LeaderboardType, string> leaderboardTypes)
    {
        LoadDataFromServer();
        ResetData(leaderboardTypes);
    }

    /// <summary>
    /// Adds count to the stored total and keeps the result as a string. Example: a stored "5" plus
    /// 3 becomes "8". A key not yet present starts at count.
    /// </summary>
    public static void SetValue(LeaderboardType leaderboardType, int count)
    {
        var id = ((int)leaderboardType).ToString();
        if (leaderboardSaves.ContainsKey(id))
        {
            leaderboardSaves[id] = (int.Parse(leaderboardSaves[id]) + count).ToString();
        }
        else
        {
            leaderboardSaves.Add(id, count.ToString());
        }
    }

    public static Dictionary<LeaderboardType, int> GetData(Dictionary<LeaderboardType, string> leaderboardTypes)
    {
        CheckData(leaderboardTypes);

        var result = new Dictionary<LeaderboardType, int>();
        foreach (var key in leaderboardSaves.Keys)
        {
            result.Add((LeaderboardType)int.Parse(key) ,int.Parse(leaderboardSaves[key]));
        }
        return result;
    }

    /// <summary>
    /// Loads only while nothing is loaded yet and the user JSON has a non-null Leaderboards entry.
    /// </summary>
    public static void LoadDataFromServer()
    {
        if (leaderboardSaves == null && SceneGameData.instance.UserJson.Keys.Contains("Leaderboards") && SceneGameData.instance.UserJson["Leaderboards"] != null)
        {
            var jsonData = SceneGameData.instance.UserJson["Leaderboards"];
            leaderboardSaves = new Dictionary<string, string>();
            foreach (var key in jsonData.Keys)
            {
                leaderboardSaves.Add(key,jsonData[key].ToString());
            }
        }
    }

    /// <summary>
    /// Acts only when no save was loaded, so counts that already exist are never overwritten.
    /// </summary>
    private static void ResetData(Dictionary<LeaderboardType, string> leaderboardTypes)
    {
        if (leaderboardSaves == null)
        {
            leaderboardSaves = new Dictionary<string, string>();
            foreach (var leaderboardType in leaderboardTypes.Keys)
            {
                leaderboardSaves.Add(((int)leaderboardType).ToString(), "0");
            }
            Debug.Log("LEADERBOARDS RESET");
        }
    }
}
