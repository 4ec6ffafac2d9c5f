/// <summary>
/// Saved state of one travel: flags, checkpoint progress and hunger and obstacle timing, filled by
/// Initialize when a travel starts.
/// </summary>
public class TravelingData
{
    public TravelingManager.Event CurrentEvent;

    public bool isOpenedAlready;
    public bool IsTravelFinished;
    public bool IsLastRewardGotten;

    public int currentCheckpoint;
    public int roadTime;
    public int timeToObstacle;
    public int timeToHunger;
    public int hungerPoints;
    public int nextBarrierNumber;
    public int lastTimeInGame;

    public TravelingData(bool isOpened)
    {
        isOpenedAlready = isOpened;
    }

    /// <summary>
    /// Starts a fresh travel: hunger is full at 100, and timeToHunger becomes an absolute server
    /// time, e.g. time 1000 with 6 per point gives 1000 + 100 * 6 = 1600.
    /// </summary>
    public void Initialize(int timeToNextBarrier, int timePerOneHungerPoint, int nextBarrier)
    {
        CurrentEvent = TravelingManager.Event.None;
        int serverTime = UnixTime.instance.GetNowTime();
        IsTravelFinished = false;
        IsLastRewardGotten = false;
        isOpenedAlready = true;
        
        lastTimeInGame = serverTime;

        roadTime = 0;
        currentCheckpoint = 0;
        hungerPoints = 100;
        // Stored as given, as a duration rather than an absolute time like timeToHunger.
        timeToObstacle = timeToNextBarrier;
        timeToHunger = serverTime + hungerPoints * timePerOneHungerPoint;
        nextBarrierNumber = nextBarrier;
    }
}
