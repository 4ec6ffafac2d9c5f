/*
 * Defines the serializable collection record and its ID-keyed container, plus a ScriptableObject
 * that fills them from the game data file in the editor. Create loads the Resources text asset
 * "dataJSON/game" and hands the "storage" node to CollectionDataParser. That parser also links
 * Material records to their collections. The stored result serves GetCollection and GetCount.
 */
using System.IO;
using UnityEngine;
using LitJson;
using System;
using System.Collections.Generic;
namespace GameDataModel
{
    /// <summary>
    /// класс для инициализации объекта котороый
    /// используется в классе CollectionDataCollection
    /// header-сontainer HideObjectInCatalog
    /// </summary>
    [Serializable]
    public class CollectionData 
    {
        public int ID;
        public string Description;
        public string Preview;
        public DictInt_Int Reward;
        public string Title;
        public int Visible;
        /// <summary>
        /// IDs of Material records whose "collection" value names this collection. The list is
        /// empty, never null, when no material does.
        /// </summary>
        public List<int> Materials;
    }

    /// <summary>
    /// коллекция Коллекций
    /// </summary>
    [Serializable]
	public class CollectionDataCollection : SerializableDictionary<int, CollectionData> { }

    
    public class CollectionDataModel : UnityEngine.ScriptableObject
    {
        /// <summary>
        /// Serialized with the asset, and filled only by Create.
        /// </summary>
        public CollectionDataCollection _CollectionData;

        public int GetCount()
        {
            // Requires the collection to have been loaded, because there is no null check.
            return _CollectionData.Count;
        }

        /// <summary>
        /// получить модель
        /// </summary>
        /// <param name="ID">айди</param>
        /// <returns></returns>
        public CollectionData GetCollection(int ID)
        {
            // Returns null with a logged error when nothing is loaded.
            if (_CollectionData == null)
            {
                Debug.LogError("Error");
                return null;
            }
            return _CollectionData[ID];
        }

        [ContextMenu("Load data")]
        public void Create()
        {
            // The "storage" node is the same table the building, decor and plant models read, and
            // the type filter picks out collections. Start has to run first to fill jsonData.
            Start();
            CollectionDataParser dataParser = new CollectionDataParser(this.jsonData["storage"]);
            this._CollectionData = dataParser.GetCollectionData();
        }

        [ContextMenu("Test")]
        public void TestQuesData()
        {
            // Assumes a collection with ID 205 exists in the loaded data.
            CollectionData _qd = _CollectionData[205];
            Debug.LogError(_qd.Title);
            Debug.LogError("count " + GetCount());
        }

        #region JsonData model

        private JsonData jsonData;
        private void Start()
        {
            ReloadJson();
            InitQuestModel();
        }

        private void InitQuestModel()
        {
        }

        public void ReloadJson()
        {
            string path = "dataJSON/game";
            string content = ReadFromResources(path);
            jsonData = JsonMapper.ToObject(content);
        }

        private string ReadFromResources(string path)
        {
            System.IO.MemoryStream memStream;
            StreamReader streamReader;
            TextAsset textAsset;

            textAsset = (TextAsset)Resources.Load(path, typeof(TextAsset));
            memStream = new System.IO.MemoryStream(textAsset.bytes);
            streamReader = new StreamReader(memStream);

            string output = string.Empty;

            while (!streamReader.EndOfStream)
            {
                // Line breaks are dropped as lines are concatenated.
                output += streamReader.ReadLine();
            }
            streamReader.Close();
            return output;
        }

        #endregion
    }
}
