/// <summary>
/// Plain serializable record of integer ad-reward fields, with no behavior.
/// </summary>
[System.Serializable]
public class UnityAdsSaveData
{
    #region Variables

    public int ID;
    public int rewardID; 
    public int coldawnEndTime;
    public int currVideoCount;
    public int dailyVideoCount;
    public int resetDailyVidoCountTime;
    public int getFirstAdsReward;

    #endregion
}
