using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Rewarded video settings: the first reward, the rewards drawn from later, the number of videos
/// before a cooldown and the cooldown in seconds. ID tells saves of another settings set apart.
/// </summary>
public class UnityAdsDataScriptableObject : ScriptableObject
{
    public int ID;
    public string firstTreasure;
    public List<string> treasures = new List<string>();
    public int oneTimeMaxVideCount;
    public int coldawnTime;
}
