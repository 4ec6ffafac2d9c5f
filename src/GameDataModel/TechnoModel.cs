/*
 * Builds Techno definitions from the same "storage" section the resource and walk-golden models
 * read, keeping only entries with enabled "1" and type "Techno". TechnoDataModels.Create rereads
 * the game JSON resource, runs TechnoDataParser over that section and stores the result in
 * _TechnoData, keyed by the numeric entry key. Each kept entry is read through a
 * TechnoJsonParserHelper bound to it, for a small set of descriptive fields.
 */
using System;
using UnityEngine;
using System.Linq;
using LitJson;

public class TechnoDataParser
{
    private JsonData technoJsonData;

    public TechnoDataParser(JsonData jsonData) {
        this.technoJsonData = jsonData;
    }

    /// <summary>
    /// Returns null when isDataValid rejects the section. Entries without an "enabled" key are
    /// logged and skipped before "type" is read.
    /// </summary>
    public GameDataModel.TechnoDataCollection GetTechnoData() {
        var technoDataCollection = new GameDataModel.TechnoDataCollection();
        var technoJsonParserHelper = new TechnoJsonParserHelper(technoJsonData);

        if (!technoJsonParserHelper.isDataValid(technoJsonData)) return null;

        foreach (string technoKey in technoJsonData.Keys) {
            var technoSubData = technoJsonData[technoKey];
            technoJsonParserHelper = new TechnoJsonParserHelper(technoSubData);

            if (!technoSubData.Keys.Contains("enabled")) {
                Debug.LogError("Key not found!");
                continue;
            }


            // Unlike the resource filter, only an exact "1" passes: enabled 2 or 0 skips the
            // entry, as does any type other than "Techno".
            bool isTechnoCategory = (technoSubData["enabled"].ToString() == "1") && (technoSubData["type"].ToString() == "Techno");
            if (!isTechnoCategory) continue;

            var technoData = new GameDataModel.TechnoData();
            // The key must parse as an int; a non-numeric key throws and stops the whole load.
            technoData.ID = int.Parse(technoKey);

            technoData.Description = technoJsonParserHelper.GetStringFromJson("description");
            technoData.Preview =  technoJsonParserHelper.GetStringFromJson("preview");
            technoData.Title = technoJsonParserHelper.GetStringFromJson("title");
            technoData.View = technoJsonParserHelper.GetStringFromJson("view");
            technoData.Visible = technoJsonParserHelper.GetIntFromJson("visible");
            technoData.Base = technoJsonParserHelper.GetIntFromJson("base");

            technoDataCollection.Add(int.Parse(technoKey), technoData);
        }

        return technoDataCollection;
    }
}
public class TechnoJsonParserHelper : JsonParserHelper
{
    public TechnoJsonParserHelper(JsonData dataToSearch) {
        this.dataToSearch = dataToSearch;
    }
}
namespace GameDataModel
{
    [Serializable]
    public class TechnoData
    {
        public int ID;
        public string Description;
        public string Preview;
        public string Title;
        public string View;
        public int Visible;
        public int Base;
    }

    [Serializable]
    public class TechnoDataCollection : SerializableDictionary<int, TechnoData>
    { }

    public class TechnoDataModels : ScriptableObject
    {
        public TechnoDataCollection _TechnoData;
        private JsonData jsonData;

        public int GetCount() {
            return _TechnoData.Count;
        }

        /// <summary>
        /// Only a null collection is guarded; the ID is indexed without a presence check.
        /// </summary>
        public GameDataModel.TechnoData GetTechno(int ID) {
            if (_TechnoData == null) {
                Debug.LogError("Error");
                return null;
            }
            return _TechnoData[ID];
        }


        /// <summary>
        /// Создание джимоделей из бего джейсона.
        /// </summary>
        [ContextMenu("Load data")]
        public void Create() {
            // Start must run first so jsonData holds the freshly read file before the section is
            // taken from it.
            Start();

            TechnoDataParser technoDataParser = new TechnoDataParser(jsonData["storage"]);

            _TechnoData = technoDataParser.GetTechnoData();

        }

        [ContextMenu("Test")]
        public void TestQuesData() {
            var data = _TechnoData[177];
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
