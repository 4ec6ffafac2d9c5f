using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// For each level, the sids of the items it unlocks.
/// </summary>
public class LevelUpDataModel : ScriptableObject
{
    public List<LevelRewards> levels = new List<LevelRewards>();

    /// <summary>
    /// A level without rewards gives an empty array.
    /// </summary>
    public int[] GetRewardArray(int level)
    {
        var entry = levels.FirstOrDefault(item => item.level == level);
        return entry == null ? new int[0] : entry.rewards.ToArray();
    }

    [Serializable]
    public class LevelRewards
    {
        public int level;
        public List<int> rewards = new List<int>();
    }
}
