/*
 * Defines the serializable plant record and its ID-keyed collection, plus a ScriptableObject that
 * loads them from the game data file in the editor. Create reads the Resources text asset
 * "dataJSON/game" and passes the "storage" node to FoodPlantDataParser. That parser keeps enabled
 * "Tree" records, and its GetAnimalsData result is stored for GetFoodPlant and GetCount.
 */
using System.IO;
using UnityEngine;
using LitJson;
using System;
namespace GameDataModel
{
    /// <summary>
    /// класс для инициализации объекта котороый
    /// используется в классе FoodPlantDataCollection
    /// header-сontainer HideObjectInCatalog
    /// </summary>
    
    [Serializable]
    public class FoodPlantData 
    {
        public int ID;
        public Area Area;
        public int Base;
        public int Capacity;
        /// <summary>
        /// Filled from the JSON key "description".
        /// </summary>
        public string Desctiption;
        /// <summary>
        /// Filled from the JSON key "experience".
        /// </summary>
        public int Expirience;
        /// <summary>
        /// Read from the "in" key through GetDictIntFromJson, while Out and Price come from "out"
        /// and "price".
        /// </summary>
        public DictInt_Int In;
        public int Level;
        public int Market;
        public DictInt_Int Out;
        public string Preview;
        public DictInt_Int Price;
        public int Skip;
        public int SpeedUp;
        public int Time;
        public string Title;
        public string Treasure;
        public string View;
        public int Visible;
    }

    /// <summary>
    /// коллекция растений
    /// </summary>
    [Serializable]
	public class FoodPlantDataCollection : SerializableDictionary<int, FoodPlantData> { }

    
    public class FoodPlantDataModel : UnityEngine.ScriptableObject
    {
        /// <summary>
        /// Public and serialized with the asset, and set by Create.
        /// </summary>
        public FoodPlantDataCollection _foodData;

        public int GetCount()
        {
            // Needs loaded data, because a null collection is not guarded here.
            return _foodData.Count;
        }

        /// <summary>
        /// получить модель
        /// </summary>
        /// <param name="ID">айди</param>
        /// <returns></returns>
        public FoodPlantData GetFoodPlant(int ID)
        {
            // An unloaded collection logs an error and returns null.
            if (_foodData == null)
            {
                Debug.LogError("Error");
                return null;
            }
            return _foodData[ID];
        }

        [ContextMenu("Load data")]
        public void Create()
        {
            // Start fills jsonData and has to run before the parser, which reads its "storage"
            // node.
            Start();
            FoodPlantDataParser dataParser = new FoodPlantDataParser(this.jsonData["storage"]);
            this._foodData = dataParser.GetAnimalsData();
        }

        [ContextMenu("Test")]
        public void TestQuesData()
        {
            FoodPlantData _qd = _foodData[233];
            Debug.LogError(_qd.Title);
            Debug.LogError(_qd.View);
            // Needs plant 233 to exist with key 26 in its Out map.
            Debug.LogError(_qd.Out[26]);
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
                // ReadLine drops line endings, so the lines are concatenated with no breaks
                // between them.
                output += streamReader.ReadLine();
            }
            streamReader.Close();
            return output;
        }

        #endregion
    }
}
