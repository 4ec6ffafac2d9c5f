/*
 * Builds walk-golden definitions from the "storage" section of the game JSON resource, the same
 * section the resource and Techno models read. WalkGoldenDataParser keeps only entries whose
 * enabled flag is exactly "1" and whose type is "Walkgolden", and maps each to a WalkGoldenData
 * keyed by its numeric key. Scalar, string and price fields come from a WalkGoldenJsonParserHelper
 * bound to the entry, while the area size is parsed directly. WalkGoldenDataModel.Create rereads
 * the file, runs the parser and stores the result in _wgData.
 */
using System;
using UnityEngine;
using LitJson;

public class WalkGoldenDataParser
{
    /// <summary>
    /// Unlike the model's field of the same name, this holds only the section passed in, not the
    /// whole file.
    /// </summary>
    private JsonData jsonData;

    public WalkGoldenDataParser(JsonData jsonData) {
        this.jsonData = jsonData;
    }

    /// <summary>
    /// Returns null when isDataValid rejects the section, otherwise one WalkGoldenData per kept
    /// entry.
    /// </summary>
    public GameDataModel.WalkGoldenDataCollection GetWalkGoldenData() {
        var WalkGoldenDataCollection = new GameDataModel.WalkGoldenDataCollection();
        var WgJsonParserHelper = new WalkGoldenJsonParserHelper(jsonData);

        if (!WgJsonParserHelper.isDataValid(jsonData)) return null;

        foreach (string WalkGoldenKey in jsonData.Keys) {
            var subData = jsonData[WalkGoldenKey];
            WgJsonParserHelper = new WalkGoldenJsonParserHelper(subData);

            // Both tests must pass: enabled exactly "1" (string or number) and type "Walkgolden",
            // compared case-sensitively; a "Resource" entry or one with enabled 0 is skipped.
            bool isResCategory = (subData["enabled"].ToString() == "1") && (subData["type"].ToString() == "Walkgolden");
            if (!isResCategory) continue;


            var walkGoldenData = new GameDataModel.WalkGoldenData();
            // The key must parse as an int; it is also the collection key below, and a non-numeric
            // key throws and ends the load.
            walkGoldenData.ID = int.Parse(WalkGoldenKey);
            // Area comes from the nested "area" object with h and w parsed as ints, e.g. {"h": 1,
            // "w": 2} gives H 1 and W 2.
            walkGoldenData.Area = new GameDataModel.Area {
                H = int.Parse(subData["area"]["h"].ToString()),
                W = int.Parse(subData["area"]["w"].ToString())
            };
            walkGoldenData.Base                      = WgJsonParserHelper.GetIntFromJson("base");
            walkGoldenData.Capacity            = WgJsonParserHelper.GetIntFromJson("capacity");
            walkGoldenData.Description       = WgJsonParserHelper.GetStringFromJson("description");
            walkGoldenData.Experience           = WgJsonParserHelper.GetIntFromJson("experience");
            walkGoldenData.Level                        = WgJsonParserHelper.GetIntFromJson("level");
            walkGoldenData.Preview                 = WgJsonParserHelper.GetStringFromJson("preview");
            // Price is the only map-valued field here; every other field is a single int or string
            // read by key from the bound entry.
            walkGoldenData.Price                        = WgJsonParserHelper.GetDictIntFromJson("price");
            walkGoldenData.Shake                      = WgJsonParserHelper.GetStringFromJson("shake");
            walkGoldenData.Skip                         = WgJsonParserHelper.GetIntFromJson("skip");
            walkGoldenData.Time                         = WgJsonParserHelper.GetIntFromJson("time");
            walkGoldenData.Title                          = WgJsonParserHelper.GetStringFromJson("title");
            walkGoldenData.Treasure                 = WgJsonParserHelper.GetStringFromJson("treasure");
            walkGoldenData.View                          = WgJsonParserHelper.GetStringFromJson("view");
            walkGoldenData.Visible                    = WgJsonParserHelper.GetIntFromJson("visible");
            // SpeedUp is read from the lowercase "speedup" key.
            walkGoldenData.SpeedUp = WgJsonParserHelper.GetIntFromJson("speedup");

            WalkGoldenDataCollection.Add(int.Parse(WalkGoldenKey), walkGoldenData);
        }
        return WalkGoldenDataCollection;
    }
}

public class WalkGoldenJsonParserHelper : JsonParserHelper
{
    public WalkGoldenJsonParserHelper(JsonData dataToSearch) {
        this.dataToSearch = dataToSearch;
    }
}

namespace GameDataModel
{
    [Serializable]
    public class WalkGoldenData
    {
        public int ID;
        public Area Area;
        public int Base;
        public int Capacity;
        public string Description;
        public int Experience;
        public int Level;
        public string Preview;
        public DictInt_Int Price;
        public string Shake;
        public int Skip;
        public int Time;
        public string Title;
        public string Treasure;
        public string View;
        public int Visible;
        public int SpeedUp;
    }

    [Serializable]
    public class WalkGoldenDataCollection : SerializableDictionary<int, WalkGoldenData>
    { }

    public class WalkGoldenDataModel : ScriptableObject
    {
        public WalkGoldenDataCollection _wgData;
        private JsonData jsonData;

        public int GetCount() {
            return _wgData.Count;
        }

        /// <summary>
        /// Only a null collection is guarded; the ID is indexed without a presence check.
        /// </summary>
        public GameDataModel.WalkGoldenData GetWalkGolden(int ID) {
            if (_wgData == null) {
                Debug.LogError("Error");
                return null;
            }
            return _wgData[ID];
        }


        /// <summary>
        /// Создание джимоделей из бего джейсона.
        /// </summary>
        [ContextMenu("Load data")]
        public void Create() {
            // Start must run first so jsonData holds the freshly read file before the "storage"
            // section is taken from it.
            Start();

            WalkGoldenDataParser wgDataParser = new WalkGoldenDataParser(jsonData["storage"]);

            _wgData = wgDataParser.GetWalkGoldenData();

        }

        [ContextMenu("Test")]
        public void TestQuesData() {
            // Needs entry 798 to exist with a price under key 27.
            var data = _wgData[798];
            Debug.LogError(data.Title);
            Debug.LogError(data.View);
            Debug.LogError(data.Price[27]);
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
        /// Resources.Load takes a path inside a Resources folder without the extension; lines are
        /// joined without terminators, so the JSON comes back as one line.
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
