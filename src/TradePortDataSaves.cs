/*
 * Plain serializable records for a trade port's saved state: the port record holds delivery finish
 * time, sent and ship-bought flags, an item refresh time and a dictionary of box records keyed by
 * int.
 */
using System.Collections.Generic;

public class TradePortDataSaves
{
    public bool isBoughtShip;
    public int timeFinishDeliver;
    public bool isSended;
    public Dictionary<int, BoxPortDataSaves> boxes;
    public int refreshItemsTime;

    /// <summary>
    /// Argument order differs from field order: Time fills timeFinishDeliver and IsSended precedes
    /// IsBought.
    /// </summary>
    public TradePortDataSaves(int Time, bool IsSended, bool IsBought, Dictionary<int, BoxPortDataSaves> Boxes, int RefreshItemsTime)
    {
        isBoughtShip = IsBought;
        timeFinishDeliver = Time;
        isSended = IsSended;
        boxes = Boxes;
        refreshItemsTime = RefreshItemsTime;
    }
}

public class BoxPortDataSaves
{
    public bool isReady;
    public int newSid;
    public int nextSid;

    public BoxPortDataSaves(bool IsReady, int NewSid, int NextSid)
    {
        isReady = IsReady;
        newSid = NewSid;
        nextSid = NextSid;
    }
}
