/*
 * Serializable record of one building: id, grid footprint, base, slots, texts, view and
 * visibility.
 */
using System;

namespace GameDataModel
{
    [Serializable]
    public class BuildingData
    {
        public int ID;
        public Area Area;
        public int Base;
        public string Description;
        public Slots[] Slots;
        public string Title;
        public string View;
        public int Visible;
    }
}
