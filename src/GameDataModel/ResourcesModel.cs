/*
 * Builds resource definitions from the "storage" section of the game JSON resource.
 * ResourceDataModels.Create rereads the file and passes that section to ResourcesDataParser, which
 * keeps only entries of type "Resource" whose enabled flag is not "0" and maps each to a
 * ResourceData keyed by its numeric key. Per-field reads go through a ResourcesJsonParserHelper
 * bound to the current entry, while the area size is parsed directly. The Techno and WalkGolden
 * models read the same section and select other types.
 */
using System;
using UnityEngine;
using LitJson;

public class ResourcesDataParser
{
    private JsonData resourcesJsonData;

    public ResourcesDataParser(JsonData jsonData) {
        this.resourcesJsonData = jsonData;
    }

    /// <summary>
    /// Returns null when isDataValid rejects the section, otherwise the filtered collection. Every
    /// kept key must parse as an int, since it becomes both the ID and the collection key; a
    /// non-numeric key makes int.Parse throw and ends the whole load.
    /// </summary>
    public GameDataModel.ResourceDataCollection GetResourcesData() {
        var resourceDataCollection = new GameDataModel.ResourceDataCollection();
        var resJsonParserHelper = new ResourcesJsonParserHelper(resourcesJsonData);

        if (!resJsonParserHelper.isDataValid(resourcesJsonData)) return null;

        foreach (string resKey in resourcesJsonData.Keys) {
            var resSubData = resourcesJsonData[resKey];
            resJsonParserHelper = new ResourcesJsonParserHelper(resSubData);

            // ToString on a JsonData value gives the same text for 0 and "0", so both forms of the
            // flag match. Only "0" excludes: an entry of type "Resource" with enabled 2 is kept,
            // while any entry of another type is skipped whatever its flag.
            bool isResCategory = (resSubData["type"].ToString() == "Resource");
            if (!isResCategory || resSubData["enabled"].ToString() == "0") continue;

            var resourceData = new GameDataModel.ResourceData();
            resourceData.ID = int.Parse(resKey);
            // Area comes from the nested "area" object with h and w parsed as ints, e.g. {"h": 2,
            // "w": 3} gives H 2 and W 3.
            resourceData.Area = new GameDataModel.Area {
                H= int.Parse(resSubData["area"]["h"].ToString()),
                W= int.Parse(resSubData["area"]["w"].ToString())
            };
            // Kick, outs and price are read as int-keyed maps, the rest as single ints or strings,
            // all by key from the entry the helper is bound to.
            resourceData.Base                      = resJsonParserHelper.GetIntFromJson("base");
            resourceData.Capacity            = resJsonParserHelper.GetIntFromJson("capacity");
            resourceData.Description       = resJsonParserHelper.GetStringFromJson("description");
            resourceData.FTreasure            = resJsonParserHelper.GetStringFromJson("ftreasure");
            resourceData.JobTime               = resJsonParserHelper.GetIntFromJson("jobtime");
            resourceData.Kicks                       = resJsonParserHelper.GetDictIntFromJson("kick");
            resourceData.Level                        = resJsonParserHelper.GetIntFromJson("level");
            resourceData.Outs                         = resJsonParserHelper.GetDictIntFromJson("outs");
            resourceData.Preview                 = resJsonParserHelper.GetStringFromJson("preview");
            resourceData.Price                        = resJsonParserHelper.GetDictIntFromJson("price");
            resourceData.Title                          = resJsonParserHelper.GetStringFromJson("title");
            resourceData.Treasure                 = resJsonParserHelper.GetStringFromJson("treasure");
            resourceData.View                          = resJsonParserHelper.GetStringFromJson("view");
            resourceData.Visible                    = resJsonParserHelper.GetIntFromJson("visible");

            resourceDataCollection.Add(int.Parse(resKey), resourceData);
        }

        return resourceDataCollection;
    }
}
/// <summary>
/// Adds nothing to JsonParserHelper beyond binding dataToSearch to the given entry.
/// </summary>
public class ResourcesJsonParserHelper : JsonParserHelper
{
    public ResourcesJsonParserHelper(JsonData dataToSearch) {
        this.dataToSearch = dataToSearch;
    }
}
namespace GameDataModel
{
    [Serializable]
    public class ResourceData
    {
        public int ID;
        public Area Area;
        public int Base;
        public int Capacity;
        public string Description;
        public string FTreasure;
        public int JobTime;
        public DictInt_Int Kicks;
        public int Level;
        public DictInt_Int Outs;
        public string Preview;
        public DictInt_Int Price;
        public string Title;
        public string Treasure;
        public string View;
        public int Visible;
    }

    [Serializable]
    public class ResourceDataCollection : SerializableDictionary<int, ResourceData>
    { }

    public class ResourceDataModels : ScriptableObject
    {
        public ResourceDataCollection _ResourcesData;
        /// <summary>
        /// Holds the whole parsed file after ReloadJson; only its "storage" section is parsed.
        /// </summary>
        private JsonData jsonData;

        public int GetCount() {
            return _ResourcesData.Count;
        }

        /// <summary>
        /// Only a null collection is guarded; the ID is indexed without a presence check.
        /// </summary>
        public GameDataModel.ResourceData GetResource(int ID) {
            if (_ResourcesData == null) {
                Debug.LogError("Error");
                return null;
            }
            return _ResourcesData[ID];
        }


        /// <summary>
        /// Создание джимоделей из бего джейсона.
        /// </summary>
        [ContextMenu("Load data")]
        public void Create() {
            // Start must run first so jsonData holds the freshly read file before the "storage"
            // section is taken from it.
            Start();

            ResourcesDataParser resDataParser = new ResourcesDataParser(jsonData["storage"]);

            _ResourcesData = resDataParser.GetResourcesData();

        }

        [ContextMenu("Test")]
        public void TestQuesData() {
            // Needs resource 4 with a kick entry for 150 to exist.
            var data = _ResourcesData[4];
            Debug.LogError(data.Title);
            Debug.LogError(data.View);
            Debug.LogError(data.Kicks[150]);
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
        /// ReadLine strips line terminators and they are not restored, so the returned JSON text is
        /// one line.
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
