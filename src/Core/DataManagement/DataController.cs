using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Core.DataManagement
{
    /// <summary>
    /// Keeps the registered data objects, which are written together, and the folder their files
    /// live in.
    /// </summary>
    public class DataController
    {
        private readonly List<IData> dataObjects = new List<IData>();

        public static string GetPathForData()
        {
            return Path.Combine(Application.persistentDataPath, "Data");
        }

        public void Register(IData dataObject)
        {
            if (!dataObjects.Contains(dataObject))
                dataObjects.Add(dataObject);
        }

        public void WriteAll()
        {
            foreach (var dataObject in dataObjects)
                dataObject.Write();
        }
    }
}
