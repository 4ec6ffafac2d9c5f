/*
 * Keeps, for each friend id, the integer time that friend last helped as a worker, loaded from the
 * user save and then updated in memory. It is a plain, lazily created singleton rather than a
 * scene component. LoadWorkersHireData must run before the other methods, because until then the
 * dictionary is null.
 */
using System.Collections.Generic;
using LitJson;

public class FriendsWorkersHire
{
    #region Singleton

    private static FriendsWorkersHire _instance;

    public static FriendsWorkersHire Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new FriendsWorkersHire();
            }

            return _instance;
        }
    }

    #endregion

    #region Fields

    private Dictionary<string, int> _friendsDataHelp;

    #endregion

    #region Properties

    public Dictionary<string, int> FriendsData { get { return _friendsDataHelp; } }

    #endregion

    #region Methods

    public void LoadWorkersHireData()
    {
        // Reloading replaces the dictionary and discards any updates made in memory.
        _friendsDataHelp = new Dictionary<string, int>();

        JsonData hireData = SceneGameData.instance.UserJson[UserSaveExtensions.UserSaveType.FriendsWorkersHire.ToString()];

        foreach (string key in hireData.Keys)
        {
            _friendsDataHelp.Add(key, int.Parse(hireData[key].ToString()));
        }
    }

    public int GetFriendHelpTime(string friendID)
    {
        // A friend with no record returns 0.
        return _friendsDataHelp.ContainsKey(friendID) ? _friendsDataHelp[friendID] : 0;
    }

    /// <summary>
    /// Overwrites the times of friends already known and adds new friends. Friends not in
    /// pickedFriends keep their times, and nothing is written back to the save here.
    /// </summary>
    public void UpdatePickedFriends(Dictionary<string, int> pickedFriends)
    {
        foreach (KeyValuePair<string, int> data in pickedFriends)
        {
            string friendID = data.Key;
            int time = data.Value;

            if (_friendsDataHelp.ContainsKey(friendID))
            {
                _friendsDataHelp[friendID] = time;
            }
            else
            {
                _friendsDataHelp.Add(friendID, time);
            }
        }
    }

    #endregion
}
