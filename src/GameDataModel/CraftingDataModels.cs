/*
 * Defines the serializable crafting recipe and a ScriptableObject that loads all recipes from the
 * game data file in the editor. The recipe collection type is declared in the global namespace
 * between two GameDataModel blocks. Create reads the Resources text asset "dataJSON/game", passes
 * its "crafting" node to CraftingDataParser, and keeps the result for GetCrafting and GetCount.
 */
using System.IO;
using UnityEngine;
using LitJson;
using System.Collections.Generic;
using System;
namespace GameDataModel
{
    /// <summary>
    /// класс для инициализации объекта котороый
    /// используется в классе CraftingDataCollection
    /// header-сontainer HideObjectInCatalog
    /// </summary>
    [Serializable]
    public class CraftingData 
    {
        public int ID;
        public string Title;
        public int Count;
        /// <summary>
        /// IDs from the recipe's "building" list, read through GetListIntFromJson.
        /// </summary>
        public List<int> Building;

        /// <summary>
        /// Filled from the recipe's "items" key through GetDictIntFromJson.
        /// </summary>
        public DictInt_Int Items;
        public int Out;
        public int Time;
        public string Treasure;
    }
}

/// <summary>
/// коллекция крафтов
/// </summary>
[Serializable]
public class CraftingDataCollection : SerializableDictionary<int, GameDataModel.CraftingData> { }

namespace GameDataModel
{
    public class CraftingDataModels : UnityEngine.ScriptableObject
    {
        /// <summary>
        /// Public, so it is serialized with the asset. It becomes null if the parser's validation
        /// fails.
        /// </summary>
        public CraftingDataCollection _craftingData;

        public int GetCount()
        {
            // Has no null guard, so it needs the data to be loaded first.
            return _craftingData.Count;
        }

        /// <summary>
        /// получить модель
        /// </summary>
        /// <param name="craftID">айди</param>
        /// <returns></returns>
        public CraftingData GetCrafting(int craftID)
        {
            // Logs and returns null when no data is loaded, rather than throwing.
            if (_craftingData == null)
            {
                Debug.LogError("Error");
                return null;
            }
            return _craftingData[craftID];
        }

        [ContextMenu("Load data")]
        public void Create()
        {
            // Start loads jsonData, and it has to run before the parser reads its "crafting" node.
            Start();
            CraftingDataParser dataParser = new CraftingDataParser(this.jsonData["crafting"]);
            this._craftingData = dataParser.GetCraftingData();
        }

        [ContextMenu("Test")]
        public void TestQuesData()
        {
            // Needs recipe 1 to be present and enabled in the data.
            CraftingData _qd = _craftingData[1];
            Debug.LogError(_qd.Title);
            Debug.LogError(_qd.Out);
            Debug.LogError(_qd.Items.Count);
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
                // The file is read line by line and glued together with the line endings removed.
                output += streamReader.ReadLine();
            }
            streamReader.Close();
            return output;
        }
        #endregion
    }
}
