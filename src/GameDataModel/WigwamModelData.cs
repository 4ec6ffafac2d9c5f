/*
 * Defines the Wigwam record, a serializable int-keyed table of those records, and a
 * ScriptableObject that fills and serves the table. Create, run from the editor context menu,
 * reads the bundled game JSON from Resources. It passes the JSON's storage object to
 * WigwamDataParser and keeps the result in a serialized field, which GetWigwam and GetCount read.
 * The table is filled only in Create, so Create must run before the getters.
 */
using UnityEngine;
using LitJson;
using System.IO;

namespace GameDataModel {
	[System.Serializable]
	public class WigwamData {
		public int ID;
		public Area Area;
		public int Base;
		public string Description;
		public int Energy;
		public int Level;
		public DictInt_Int Out;
		public string Preview;
		public DictInt_Int Price;
		public int Time;
		public string Title;
		public string Treasure;
		public string View;
		public int Visible;
    }
	[System.Serializable]
	public class WigwamDataCollection : SerializableDictionary<int,WigwamData> {}


	public class WigwamDataModel : ScriptableObject
	{
		public WigwamDataCollection _WigwamData;

		private JsonData jsonData;

		/***************************** PUBLIC METHODS *****************************/

		/** Get count **/
		public int GetCount() {
			return _WigwamData.Count;
		}

		/** Get Wigwam **/
		public WigwamData GetWigwam(int ID) {

			if (_WigwamData == null) {
				Debug.LogError("Error");
				return null;
			}

			return _WigwamData[ID];
		} 

		[ContextMenu("Load data")]
		public void Create()
		{ 
			// Loads and parses the JSON into jsonData, which the next line needs.
			Start();

			WigwamDataParser importer = new WigwamDataParser(jsonData["storage"]);
            // This is null if the parser's validity check fails, and GetCount and GetWigwam then
            // throw NullReferenceException.
            _WigwamData = importer.GetWigwamData();
		}

		[ContextMenu("Test")]
		public void TestQuesData()
		{
			WigwamData ch = _WigwamData[288];

			Debug.LogError(ch.Title);
			Debug.LogError(ch.Preview);
			Debug.LogError(ch.Area.H);
			Debug.LogError("count " + GetCount());
		}

		/***************************** PRIVATE METHODS *****************************/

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
			string resourceLoadPath = "dataJSON/game";
			string data = ReadFromResources(resourceLoadPath);

			jsonData = JsonMapper.ToObject(data);
		}

		private string ReadFromResources(string path)
		{
			// If no TextAsset exists at this path, targetFile is null and reading its bytes
			// throws.
			TextAsset targetFile = Resources.Load (path, typeof(TextAsset)) as TextAsset;
			MemoryStream stream1 = new MemoryStream(targetFile.bytes);
			System.IO.StreamReader reader = new StreamReader(stream1);
			string data = string.Empty;
			while( !reader.EndOfStream)
			{
				// Lines are joined with no separator, so line breaks are dropped; JSON needs none
				// between tokens.
				data += reader.ReadLine();
			}
			reader.Close();

			return data;
		}
	}
}
