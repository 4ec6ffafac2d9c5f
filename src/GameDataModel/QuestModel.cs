/*
 * Loads quest definitions from the "quests" section of the game JSON resource into QuestDataModel,
 * where quests are looked up by int ID. Create rereads the file and passes that section to a
 * QuestDataJsonParser through the IQuestDataParser interface, keeping the resulting
 * QuestDataCollection in _questData. QuestJsonParserHelper adds readers for a dream list and for
 * bonus materials on top of the JsonParserHelper base. Each QuestData carries its missions as a
 * list that GetMission scans by ID.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using LitJson;

/// <summary>
/// Helper to get quest data from json file
/// </summary>
public class QuestJsonParserHelper : JsonParserHelper
{
    public QuestJsonParserHelper(JsonData dataToSearch) {
        this.dataToSearch = dataToSearch;
    }

    /// <summary>
    /// Reads from the object passed in, not from the bound dataToSearch field. A missing key is
    /// logged and gives an empty list, as does a value that isDataValid rejects. A valid value is
    /// written back to JSON text and mapped to List&lt;int&gt;, so [2, 5] becomes a two-item list.
    /// </summary>
    public List<int> GetDreamFromJson(JsonData dataToSearch, string dreamKey) {
        List<int> temp = new List<int>();
        if (!dataToSearch.Keys.Contains(dreamKey)) {
            Debug.LogError("No KEY [" + dreamKey + "] in json data");
            return temp;
        }
        JsonData returnedData = dataToSearch[dreamKey];
        if (isDataValid(returnedData)) {
            temp = JsonMapper.ToObject<List<int>>(returnedData.ToJson());
        }
        return temp;
    }

    /// <summary>
    /// Reads the object at bonusKey, then its "materials" object, and adds each material name with
    /// its value parsed as int. An invalid bonus or materials object gives an empty dictionary.
    /// </summary>
    public DictString_Int GetBonusFromJson(JsonData dataToSearch, string bonusKey) {
        DictString_Int temp = new DictString_Int();
        JsonData bonusData = dataToSearch[bonusKey];
        if (isDataValid(bonusData)) {
            bonusData = bonusData["materials"];
            if (isDataValid(bonusData)) {
                // If any value fails to parse, the error is logged and the entries added before it
                // stay in the result.
                try {
                    foreach (string key in bonusData.Keys) {
                        temp.Add(key, int.Parse(bonusData[key].ToString()));
                    }
                }
                catch {
                    Debug.LogError("Broken bonus" + bonusData.ToJson());
                }          
            }
        }
        return temp;       
    }
}

namespace GameDataModel
{
    /// <summary>
    /// Quest description
    /// </summary>
    [Serializable]
    public class QuestData
    {
        public int ID;
        public int parentID;
        public string title;
        public string description;
        public int type;
        public int character;
        public int chapter;
        public string update;
        public List<int> dream;
        public List<int> target;
        public DictString_Int bonus;

        public List<MissionData> missions;
        /// <summary>
        /// Linear scan returning the first mission whose ID matches, or null when none does;
        /// missions must be non-null for the loop to run.
        /// </summary>
        public MissionData GetMission(int missionID) {

            foreach (MissionData missionData in missions) {
                if(missionData.ID == missionID)
                return missionData;
            }

            return null;
        }

        [Serializable]
        public class MissionData
        {
            public int ID;
            public string title;
            public string description;
            public string mis_controller;
            public string mis_event;
            public int need;
            public int skip;
            public int find;
            public int ontype;
            public int score;
            public List<int> target;
            public List<int> map;
        }

    }

    /// <summary>
    /// Serializable collection which contain GameDataModel.QuestData items
    /// </summary>
    [Serializable]
    public class QuestDataCollection : SerializableDictionary<int, QuestData>
    {

    }

    public class QuestDataModel : ScriptableObject
    {
        public QuestDataCollection _questData;

        private JsonData jsonData;
        /// <summary>
        /// Return count of QuestDataCollection
        /// </summary>
        /// <returns>Count.</returns>
        public int GetCount()
        {
            return _questData.Count;
        }

        public GameDataModel.QuestData GetQuest(int questID) {
            if (_questData == null) {
                Debug.LogError("Error");
                return null;
            }
            return _questData[questID];
        }

        /// <summary>
        /// Returns the quest's own list object, so changes made to it show up in the stored quest.
        /// </summary>
        public List<GameDataModel.QuestData.MissionData> GetMissions(int questID) {
            var questData = _questData[questID];
            return questData.missions;
        }

        /// <summary>
        /// A quest with an empty dream list is available in no world; otherwise worldID must be in
        /// the list, e.g. dream [1, 3] gives true for 3 and false for 2.
        /// </summary>
        public bool QuestAvailableInWorld(int questID, int worldID) {
            var questData = _questData[questID];
            if (questData.dream.Count == 0) return false;
            return questData.dream.Contains(worldID);
        }
        /// <summary>
        /// Создание джимоделей из бего джейсона.
        /// </summary>
        [ContextMenu("Load data")]
        public void Create()
        {
            // Start reloads jsonData; the parser below indexes it, so this call must come first.
            Start();

            IQuestDataParser questDataParser;

            questDataParser = new QuestDataJsonParser(jsonData["quests"]);

            _questData = questDataParser.GetQuestData();

        }

        [ContextMenu("Test")]
        public void TestQuesData()
        {
            // Needs quest 7 with at least two missions; missions[1] throws on a shorter list.
            var data = _questData[7];
            Debug.LogError(data.title);
            Debug.LogError("Mission count " + data.missions.Count);
            Debug.LogError("Mis 1 " + data.missions[0].ID);
            Debug.LogError("Mis 2 " + data.missions[1].ID);
        }

        /// <summary>
        /// Перезагрузка jsonData
        /// </summary>
        private void Start()
        {
            ReloadJson();
            InitQuestModel();
        }

        private void InitQuestModel()
        {
        }

        /// <summary>
        /// Each call rereads and reparses the whole file, replacing jsonData.
        /// </summary>
        public void ReloadJson()
        {
            string fileNamePath = "dataJSON/game";
            var jsonString = ReadFromResources(fileNamePath);
            this.jsonData = JsonMapper.ToObject(jsonString);
        }

        /// <summary>
        /// Lines are joined without their terminators, so the JSON is parsed from a single line;
        /// this is the same reader the other models use.
        /// </summary>
        string ReadFromResources(string path)
        {
            var txtAsset = (TextAsset)Resources.Load(path, typeof(TextAsset));
            System.IO.MemoryStream textByteStream = new System.IO.MemoryStream(txtAsset.bytes);

            System.IO.StreamReader textReader = new System.IO.StreamReader(textByteStream);
            string text = string.Empty;

            while (!textReader.EndOfStream)
            {
                text += textReader.ReadLine();
            }
            textReader.Close();
            return text;
        }
    }
}
