/*
 * Serializable mine progress record whose constructor sets starting values: floor 1, no map or
 * event time, bottom treasure index -1, openedLastTreasures 9.
 */
namespace GeneralMine.Miscellaneous
{
    [System.Serializable]
    public class MineSaveData
    {
        public int floor;
        public string currentMap;
        public string currentMapCapacity;
        public int treasureLastIndexBottom;
        public int openedLastTreasures;
        public string startMineEventTime;

        public MineSaveData()
        {
            floor = 1;
            currentMap = currentMapCapacity = null;
            treasureLastIndexBottom = -1;
            openedLastTreasures = 9;
            startMineEventTime = null;
        }
    }
}
