using System;

namespace GameDataModel
{
    /// <summary>
    /// A production slot of a building and the materials that unlock it.
    /// </summary>
    [Serializable]
    public class Slots
    {
        public int Status;
        public DictInt_Int Require;
    }
}
