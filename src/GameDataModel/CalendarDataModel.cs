/*
 * Defines the serializable calendar record and its ID-keyed collection, plus a ScriptableObject
 * that loads them in the editor. Create reads the Resources text asset "dataJSON/game" and passes
 * its "calendar" node to CalendarDataParser. The result is kept in _calendarData, which
 * GetCalendar and GetCount read afterwards.
 */
using System.IO;
using UnityEngine;
using LitJson;
using System;

namespace GameDataModel
{
    /// <summary>
    /// класс для инициализации объекта котороы
    /// используется в классе CalendarDataCollection
    /// header-сontainer HideObjectInCatalog
    /// </summary>
    [Serializable]
    public class CalendarData 
    {
        public int ID;
        public string Title;
        public int Reward;
        public int Skip;
   
        /// <summary>
        /// A nested map read as Items[outer][inner], filled by CalendarJsonParserHelper.GetItems
        /// from the record's "items" object.
        /// </summary>
        public DictInt_DictIntInt Items;
    }

    /// <summary>
    /// коллекция Календарей заруботка
    /// </summary>
    [Serializable]
	public class CalendarDataCollection : SerializableDictionary<int, CalendarData> { }

    public class CalendarDataModels : UnityEngine.ScriptableObject
    {
        /// <summary>
        /// Public and serialized with the asset, while jsonData stays private and exists only for
        /// the session.
        /// </summary>
        public CalendarDataCollection _calendarData;

        public int GetCount()
        {
            return _calendarData.Count;
        }

        /// <summary>
        /// получить модель
        /// </summary>
        /// <param name="ID">айди</param>
        /// <returns></returns>
        public CalendarData GetCalendar(int ID)
        {
            // An unloaded collection logs an error and returns null.
            if (_calendarData == null)
            {
                Debug.LogError("Error");
                return null;
            }
            return _calendarData[ID];
        }

        [ContextMenu("Load data")]
        public void Create()
        {
            // Start fills jsonData, which the parser line depends on, so the order matters.
            Start();
            CalendarDataParser dataParser = new CalendarDataParser(this.jsonData["calendar"]);
            this._calendarData = dataParser.GetCalendarData();
        }

        [ContextMenu("Test")]
        public void TestQuesData()
        {
            CalendarData _qd = _calendarData[2];
            Debug.LogError(_qd.Reward);
            // Needs entry 2 to have outer key 1 holding inner key 27.
            Debug.LogError(_qd.Items[1][27]);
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
                // Lines are joined with no separator because ReadLine drops the line endings.
                output += streamReader.ReadLine();
            }
            streamReader.Close();
            return output;
        }

        #endregion
    }
}
