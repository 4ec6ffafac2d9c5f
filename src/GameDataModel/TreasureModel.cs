/*
 * Loads loot tables from the "treasures" section of the game JSON resource. TreasureDataParser
 * turns each top-level key into a TreasureData whose Treasures map holds one Treasure per inner
 * key, and each Treasure holds ItemData built from parallel arrays. TreasureData then picks tables
 * by key: the one named like the entry itself, or the "guestkick", "remove", "kick" and "auto"
 * tables. TreasureDataModel.Create rereads the file, runs the parser and keeps the result for
 * lookup by string ID.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using LitJson;

public class TreasureDataParser
{
    private JsonData treasureJsonData;

    public TreasureDataParser(JsonData jsonData) {
        this.treasureJsonData = jsonData;
    }

    /// <summary>
    /// Returns null when isDataValid rejects the section; otherwise one TreasureData per top-level
    /// key, with its ID and collection key both set to that key.
    /// </summary>
    public TreasureDataCollection GetTreasureData() {

        var treasureDataCollection = new TreasureDataCollection();

        var treasureJsonParserHelper = new TreasureJsonParserHelper(treasureJsonData);

        if (!treasureJsonParserHelper.isDataValid(treasureJsonData)) return null;

        foreach (string treasureKey in treasureJsonData.Keys) {

            var treasureSubData = treasureJsonData[treasureKey];
            treasureJsonParserHelper = new TreasureJsonParserHelper(treasureSubData);

            var treasureData = new GameDataModel.TreasureData();
            treasureData.ID = treasureKey;

                // Заполнение Словаря с сокровищами (Треазуре)
            treasureData.Treasures = new GameDataModel.DictStr_Tr();
            // treasureJsonData[treasureKey] is the same object as treasureSubData, so each inner
            // key names one treasure table of this entry.
            foreach(string innerTreasureKey in treasureJsonData[treasureKey].Keys) {
                // Заполнение "Сокровища (Треазуре)"
                var InnerTreasure = new GameDataModel.Treasure();

                // Заполнонение списка предметов которые содержит сокровище
                InnerTreasure.Items = new List<GameDataModel.ItemData>();
                
                // Each table stores its items as parallel arrays "item", "count", "probability"
                // and "try"; the loop length comes from "item", so the other three must be at
                // least as long. For example item [5, 6] with count [1, 4] gives Id 5 with Count 1
                // and Id 6 with Count 4, each also taking probability[i] and try[i].
                for (int i = 0; i < treasureJsonData[treasureKey][innerTreasureKey]["item"].Count; i++) {
                    // заполнение отдельного поля данных item о котором собираем информацию
                    var newItem = new GameDataModel.ItemData();
                    // Id
                    newItem.Id = int.Parse(treasureJsonData[treasureKey][innerTreasureKey]["item"][i].ToString());
                    //Count
                    newItem.Count = int.Parse(treasureJsonData[treasureKey][innerTreasureKey]["count"][i].ToString());
                    // Probability
                    newItem.Probability = int.Parse(treasureJsonData[treasureKey][innerTreasureKey]["probability"][i].ToString());
                    // Try
                    newItem.Try = int.Parse(treasureJsonData[treasureKey][innerTreasureKey]["try"][i].ToString());

                    InnerTreasure.Items.Add(newItem);
                }

                treasureData.Treasures.Add(innerTreasureKey, InnerTreasure);
            }

            treasureDataCollection.Add(treasureKey, treasureData);
        }

        return treasureDataCollection;
    }
}
public class TreasureJsonParserHelper : JsonParserHelper
{
    public TreasureJsonParserHelper(JsonData dataToSearch) {
        this.dataToSearch = dataToSearch;
    }
}
namespace GameDataModel
{
    /// <summary>
    /// One treasure entry: ID is its top-level key and Treasures maps each inner key to its table.
    /// </summary>
    [Serializable]

    public class TreasureData
    {
        public string ID;
        public DictStr_Tr Treasures;

        /// <summary>
        /// The main table is the inner table whose key equals the entry's own ID, e.g. entry
        /// "water" with a "water" table; null when there is none.
        /// </summary>
        public Treasure GetMainTreasure() {
            if (this.Treasures.ContainsKey(ID))
                return this.Treasures[ID];
            else return null;
        }

        /// <summary>
        /// Like the other fixed-key getters, returns null when the entry lacks that table, so
        /// callers must check the result.
        /// </summary>
        public Treasure GetGuestTreasure() {
            if (this.Treasures.ContainsKey("guestkick"))
                return this.Treasures["guestkick"];
            else return null;
        }

        public Treasure GetRemoveTreasure() {
            if (this.Treasures.ContainsKey("remove"))
                return this.Treasures["remove"];
            else return null;
        }

        public Treasure GetKickTreasure() {
            if (this.Treasures.ContainsKey("kick"))
                return this.Treasures["kick"];
            else return null;
        }
        public Treasure GetAutoTreasure() {
            if (this.Treasures.ContainsKey("auto"))
                return this.Treasures["auto"];
            else return null;
        }
    }

    [Serializable]
    public class Treasure
    {
        public List<ItemData> Items;
    }

    /// <summary>
    /// Count, Probability and Try come from the same array position as Id.
    /// </summary>
    [Serializable]
    public class ItemData
    {
        public int Id;
        public int Count;
        public int Probability;
        public int Try;
    }

    [Serializable]
    public class DictStr_Tr : SerializableDictionary<string, Treasure>
    { }
}

/// <summary>
/// Declared outside GameDataModel; the parser and the model refer to it without a namespace prefix.
/// </summary>
[Serializable]
public class TreasureDataCollection : SerializableDictionary<string, GameDataModel.TreasureData>
{ }


namespace GameDataModel
{
    public class TreasureDataModel : ScriptableObject
    {
        public TreasureDataCollection _treasureData;
        private JsonData jsonData;


        public int GetCount() {
            return _treasureData.Count;
        }

        /// <summary>
        /// Only a null collection is guarded; the ID is indexed without a presence check.
        /// </summary>
        public GameDataModel.TreasureData GetTreasureData(string treasureID) {
            if (_treasureData == null) {
                Debug.LogError("Error");
                return null;
            }
            return _treasureData[treasureID];
        }


        /// <summary>
        /// Создание джимоделей из бего джейсона.
        /// </summary>
        [ContextMenu("Load data")]
        public void Create() {
            // Start must run first so jsonData holds the freshly read file before the "treasures"
            // section is taken from it.
            Start();

            TreasureDataParser treasureDataParser = new TreasureDataParser(jsonData["treasures"]);

            _treasureData = treasureDataParser.GetTreasureData();

        }

        [ContextMenu("Test")]
        public void TestQuesData() {
            // Needs an entry "water" that has a "water" table with at least one item.
            var data = _treasureData["water"];
            Debug.LogError(data.ID);
            Debug.LogError(data.Treasures["water"].ToString());
            Debug.LogError(data.Treasures["water"].Items.Count);
            Debug.LogError(data.Treasures["water"].Items[0].Id);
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
