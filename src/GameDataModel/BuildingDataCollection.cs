/*
 * Serializable dictionary of building records keyed by int id.
 */
using System;

namespace GameDataModel
{
    [Serializable]
    public class BuildingDataCollection : SerializableDictionary<int, BuildingData> { }
}
