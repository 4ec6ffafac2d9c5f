using System;

namespace GameDataModel
{
    /// <summary>
    /// Footprint of an object on the map grid.
    /// </summary>
    [Serializable]
    public class Area
    {
        public int H;
        public int W;
    }
}
