/// <summary>
/// The mine's saved state: the current map as tile-type and capacity digit strings, the floor and
/// the treasure markers.
/// </summary>
[System.Serializable]
public class MineSaveData
{
    public string currentMap;
    public string currentMapCapacity;
    public int treasureLastIndexBottom;
    public int floor;
    public int openedLastTreasures;
}
