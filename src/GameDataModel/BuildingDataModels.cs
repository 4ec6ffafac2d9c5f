/*
 * A ScriptableObject that keeps the parsed building table in a serialized field and loads it on
 * demand in the editor. The "Load data" context menu runs Create. Create reads the Resources text
 * asset "dataJSON/game" into jsonData, passes its "storage" node to BuildingDataParser, and stores
 * the result. GetBuilding and GetCount then read that stored field.
 */
using System.IO;
using UnityEngine;
using LitJson;
namespace GameDataModel
{
	/// <summary>
	/// коллекция построек
	/// </summary>
	public class BuildingDataModels : UnityEngine.ScriptableObject 
    {
        /// <summary>
        /// Public, so Unity serializes it with the asset. jsonData, by contrast, is private and
        /// unserialized and is only filled during Create.
        /// </summary>
        public BuildingDataCollection _buildingData;

        /// <summary>
        /// Has no null check, so call it only after the collection has been filled.
        /// </summary>
        public int GetCount()
        {
            return _buildingData.Count;
        }

        /// <summary>
        /// получить модель
        /// </summary>
        /// <param name="craftID">айди</param>
        /// <returns></returns>
        public BuildingData GetBuilding(int craftID)
        {
            // If nothing has been loaded, this logs an error and returns null instead of throwing.
            if (_buildingData == null)
            {
                Debug.LogError("Error");
                return null;
            }
            return _buildingData[craftID];
        }

        [ContextMenu("Load data")]
        public void Create()
        {
            // Start must run before the next line, because the parser reads the jsonData that
            // Start fills.
            Start();
            BuildingDataParser dataParser = new BuildingDataParser(this.jsonData["storage"]);
            this._buildingData = dataParser.GetBuildingData();
        }

        [ContextMenu("Test")]
        public void TestQuesData()
        {
            // Expects entry 51 to exist and to have at least one slot.
            BuildingData _qd = _buildingData[51];
            Debug.LogError(_qd.Title);
            Debug.LogError(_qd.View);
            Debug.LogError(_qd.Slots[0].Require.Count);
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

            // ReadLine strips line endings, so the file comes back as one string with its line
            // breaks removed.
            while (!streamReader.EndOfStream)
            {
                output += streamReader.ReadLine();
            }
            streamReader.Close();
            return output;
        }
        #endregion
    }
}
