/*
 * Builds a quest-index table from the "questsIndex" section of the game JSON resource.
 * QuestIndexDataModels.Create rereads the whole file, hands that section to QuestIndexDataParser,
 * and stores the result in _questIndexData for lookup by string ID. The parser walks each
 * top-level key and binds a fresh QuestIndexJsonParserHelper to that entry, which turns every
 * inner key into a nested int map. The getters read only _questIndexData and never reload the JSON
 * themselves.
 */
using System;
using UnityEngine;
using LitJson;

public class QuestIndexDataParser
{
    /// <summary>
    /// The section passed to the constructor; GetQuestIndexData walks its top-level keys.
    /// </summary>
    private JsonData qiJsonData;

    public QuestIndexDataParser(JsonData jsonData) {
        this.qiJsonData = jsonData;
    }

    /// <summary>
    /// Returns null when isDataValid rejects the section, otherwise one QuestIndexData per
    /// top-level key. The first helper is used only for that check; a new helper is then bound to
    /// each entry so its lookups search that entry alone.
    /// </summary>
    public GameDataModel.QuestIndexDataCollection GetQuestIndexData() {
        var questIndexDataCollection = new GameDataModel.QuestIndexDataCollection();
        var qiJsonParserHelper = new QuestIndexJsonParserHelper(qiJsonData);

        if (!qiJsonParserHelper.isDataValid(qiJsonData)) return null;

        foreach(string qiKey in qiJsonData.Keys) {
            var qiSubData = qiJsonData[qiKey];
            qiJsonParserHelper = new QuestIndexJsonParserHelper(qiSubData);

            var questIndexData = new GameDataModel.QuestIndexData();
            questIndexData.ID = qiKey;
            // For an entry shaped like "box": {"storage": {...}}, Item["storage"] holds the int
            // map read from the inner object, which is what the test method indexes.
            questIndexData.Item = qiJsonParserHelper.GetItems();

            questIndexDataCollection.Add(qiKey, questIndexData);
        }
        return questIndexDataCollection;
    }
}

public class QuestIndexJsonParserHelper : JsonParserHelper
{
    public QuestIndexJsonParserHelper(JsonData dataToSearch) {
        this.dataToSearch = dataToSearch;
    }

    /// <summary>
    /// Each key of the bound entry becomes a key of the result, with its value read through the
    /// base GetDictIntFromJson.
    /// </summary>
    public DictString_DictIntInt GetItems() {
        var outp = new DictString_DictIntInt();
        foreach (string key in dataToSearch.Keys) {
            outp.Add(key, GetDictIntFromJson(key));
        }
        return outp;
    }
}
namespace GameDataModel
{
    [Serializable]
    public class QuestIndexData
    {
        public string ID;
        public DictString_DictIntInt Item;
    }

    [Serializable]
    public class QuestIndexDataCollection : SerializableDictionary<string, QuestIndexData>
    { }

    public class QuestIndexDataModels : ScriptableObject
    {
        public QuestIndexDataCollection _questIndexData;
        /// <summary>
        /// Holds the whole parsed file after ReloadJson, while the collection above holds only the
        /// parsed section.
        /// </summary>
        private JsonData jsonData;

        public int GetCount() {
            return _questIndexData.Count;
        }

        /// <summary>
        /// Only a null collection is guarded; the ID itself is indexed without a presence check.
        /// </summary>
        public GameDataModel.QuestIndexData GetQuestIndex(string ID) {
            if (_questIndexData == null) {
                Debug.LogError("Error");
                return null;
            }
            return _questIndexData[ID];
        }


        /// <summary>
        /// Создание джимоделей из бего джейсона.
        /// </summary>
        [ContextMenu("Load data")]
        public void Create() {
            // Start reloads jsonData, so the next line indexes the freshly read file rather than a
            // null or previously loaded one.
            Start();

            var qiDataParser = new QuestIndexDataParser(jsonData["questsIndex"]);

            _questIndexData = qiDataParser.GetQuestIndexData();

        }

        [ContextMenu("Test")]
        public void TestQuesData() {
            var data = _questIndexData["box"];
            Debug.LogError(data.ID);
            Debug.LogError(data.Item["storage"][1188]);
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
        /// Resources.Load takes a path inside a Resources folder without the extension. ReadLine
        /// drops each line terminator and nothing is put back, so the text comes out as one line;
        /// JSON needs no line breaks between tokens.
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
