/*
 * Defines the serializable decor record and its ID-keyed collection, plus a ScriptableObject that
 * loads them in the editor. Create reads the Resources text asset "dataJSON/game", passes the
 * "storage" node to DecorDataParser, and keeps only the enabled "Decor" entries that parser
 * returns. GetDecor and GetCount then read the stored collection.
 */
using System.IO;
using UnityEngine;
using LitJson;
using System;

namespace GameDataModel
{
    /// <summary>
    /// класс для инициализации объекта котороый
    /// используется в классе DecorDataCollection
    /// header-сontainer HideObjectInCatalog
    /// </summary>
    [Serializable]
    public class DecorData 
    {
        public int ID;
        /// <summary>
        /// Footprint parsed from the record's "area" h and w.
        /// </summary>
        public Area Area;
        public int Base;
        public string Description;
        public int DType;
        public int Experience;
        public int Free;
        public int Level;
        public string Preview;
        /// <summary>
        /// Read from the "price" key through GetDictIntFromJson.
        /// </summary>
        public DictInt_Int Price;
        public int Skip;
        public string Title;
        public string Treasure;
        public string View;
        public int Visible;
    }

    /// <summary>
    /// коллекция декоров
    /// </summary>
    [Serializable]
	public class DecorDataCollection : SerializableDictionary<int, DecorData> { }

    
    public class DecorDataModels : UnityEngine.ScriptableObject
    {
        /// <summary>
        /// Public, so Unity serializes it. jsonData stays private and unserialized.
        /// </summary>
        public DecorDataCollection _DecorData;

        public int GetCount()
        {
            // Assumes the collection is loaded, because there is no null check.
            return _DecorData.Count;
        }

        /// <summary>
        /// получить модель
        /// </summary>
        /// <param name="ID">айди</param>
        /// <returns></returns>
        public DecorData GetDecor(int ID)
        {
            // Missing data logs an error and yields null.
            if (_DecorData == null)
            {
                Debug.LogError("Error");
                return null;
            }
            return _DecorData[ID];
        }

        [ContextMenu("Load data")]
        public void Create()
        {
            // Start fills jsonData from Resources and must precede the parser, which reads
            // jsonData["storage"].
            Start();
            DecorDataParser dataParser = new DecorDataParser(this.jsonData["storage"]);
            this._DecorData = dataParser.GetDecorData();
        }

        [ContextMenu("Test")]
        public void TestQuesData()
        {
            // Entry 272 must exist, be enabled and be typed "Decor".
            DecorData _qd = _DecorData[272];
            Debug.LogError(_qd.Title);
            Debug.LogError(_qd.Preview);
            Debug.LogError(_qd.Area.H);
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
                // Line endings are lost because ReadLine strips them before concatenation.
                output += streamReader.ReadLine();
            }
            streamReader.Close();
            return output;
        }

        #endregion
    }
}
