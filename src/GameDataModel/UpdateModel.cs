/*
 * Loads update definitions from the "updates" section of the game JSON resource, keyed by their
 * string keys. UpdateDataModels.Create rereads the file, hands the section to UpdateDataParser and
 * stores the result in _UpdateData. The parser logs and skips entries without an "enabled" key,
 * skips those whose flag is not "1", and reads each kept entry through an UpdateJsonParserHelper
 * bound to it.
 */
using System;
using UnityEngine;
using System.Linq;
using LitJson;

public class UpdateDataParser
{
    private JsonData updateJsonData;

    public UpdateDataParser(JsonData jsonData) {
        this.updateJsonData = jsonData;
    }

    /// <summary>
    /// Returns null when isDataValid rejects the section. Unlike the int-keyed parsers, the key
    /// stays a string, so no key format is required.
    /// </summary>
    public GameDataModel.UpdateDataCollection GetUpdateData() {
        var updateDataCollection = new GameDataModel.UpdateDataCollection();
        var updateJsonParserHelper = new UpdateJsonParserHelper(updateJsonData);

        if (!updateJsonParserHelper.isDataValid(updateJsonData)) return null;

        foreach (string updateKey in updateJsonData.Keys) {
            var updateSubData = updateJsonData[updateKey];
            updateJsonParserHelper = new UpdateJsonParserHelper(updateSubData);

            if (!updateSubData.Keys.Contains("enabled")) {
                Debug.LogError("Key not found!");
                continue;
            }


            // Only an exact "1", as string or number, keeps the entry; 0, 2 or any other value
            // skips it.
            bool isUpdateCategory = (updateSubData["enabled"].ToString() == "1");
            if (!isUpdateCategory) continue;

            var updateData = new GameDataModel.UpdateData();
            updateData.ID = updateKey;

            updateData.Description = updateJsonParserHelper.GetStringFromJson("description");
            // Items is read as an int map and Social as a string map; Order is a single int and
            // the rest are single strings.
            updateData.Items = updateJsonParserHelper.GetDictIntFromJson("items");
            updateData.Order = updateJsonParserHelper.GetIntFromJson("order");
            updateData.Parent = updateJsonParserHelper.GetStringFromJson("parent");
            updateData.Pos = updateJsonParserHelper.GetStringFromJson("pos");
            updateData.Preview = updateJsonParserHelper.GetStringFromJson("preview");
            // The "quests" key feeds the Quest field and is kept as one string.
            updateData.Quest = updateJsonParserHelper.GetStringFromJson("quests");
            updateData.Social = updateJsonParserHelper.GetDictStringFromJson("social");
            updateData.Title = updateJsonParserHelper.GetStringFromJson("title");

            updateDataCollection.Add(updateKey, updateData);
        }

        return updateDataCollection;
    }
}
public class UpdateJsonParserHelper : JsonParserHelper
{
    public UpdateJsonParserHelper(JsonData dataToSearch) {
        this.dataToSearch = dataToSearch;
    }
}
namespace GameDataModel
{
    [Serializable]
    public class UpdateData
    {
        public string ID;
        public string Description;
        public DictInt_Int Items;
        public int Order;
        public string Parent;
        public string Pos;
        public string Preview;
        public string Quest;
        public DictString_String Social;
        public string Title;
    }

    [Serializable]
    public class UpdateDataCollection : SerializableDictionary<string, UpdateData>
    { }

    public class UpdateDataModels : ScriptableObject
    {
        public UpdateDataCollection _UpdateData;
        private JsonData jsonData;

        public int GetCount() {
            return _UpdateData.Count;
        }

        /// <summary>
        /// Only a null collection is guarded; the ID is indexed without a presence check.
        /// </summary>
        public GameDataModel.UpdateData GetUpdate(string ID) {
            if (_UpdateData == null) {
                Debug.LogError("Error");
                return null;
            }
            return _UpdateData[ID];
        }


        /// <summary>
        /// Создание джимоделей из бего джейсона.
        /// </summary>
        [ContextMenu("Load data")]
        public void Create() {
            // Start must run first so jsonData holds the freshly read file before the "updates"
            // section is taken from it.
            Start();

            UpdateDataParser updateDataParser = new UpdateDataParser(jsonData["updates"]);

            _UpdateData = updateDataParser.GetUpdateData();

        }

        [ContextMenu("Test")]
        public void TestQuesData() {
            // Looks up one fixed update key, which must exist in the loaded data.
            var data = _UpdateData["55e42ba1cb717"];
            Debug.LogError(data.Title);
            Debug.LogError(data.Preview);
            Debug.LogError("count " + GetCount());
        }


        /// <summary>
        /// Перезагрузка jsonData
        /// </summary>
        private void Start() {
            ReloadJson();
            InitQuestModel();
        }

        private void InitQuestModel() {
        }

        /// <summary>
        /// Each call rereads and reparses the whole file, replacing jsonData.
        /// </summary>
        public void ReloadJson() {
            string fileNamePath = "dataJSON/game";
            var jsonString = ReadFromResources(fileNamePath);
            this.jsonData = JsonMapper.ToObject(jsonString);
        }

        /// <summary>
        /// Lines are joined without their terminators, so the JSON text comes back as a single
        /// line.
        /// </summary>
        string ReadFromResources(string path) {
            var txtAsset = (TextAsset)Resources.Load(path, typeof(TextAsset));
            System.IO.MemoryStream textByteStream = new System.IO.MemoryStream(txtAsset.bytes);

            System.IO.StreamReader textReader = new System.IO.StreamReader(textByteStream);
            string text = string.Empty;

            while (!textReader.EndOfStream) {
                text += textReader.ReadLine();
            }
            textReader.Close();
            return text;
        }
    }
}
