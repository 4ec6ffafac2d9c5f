/*
 * Defines the Zoner record, its serializable int-keyed table, and a ScriptableObject that fills
 * the table on demand. Create, offered in the editor context menu, parses the bundled game JSON
 * and passes its storage object to ZonerDataParser. The getters read the stored table, so Create
 * must have run first.
 */
using UnityEngine;
using LitJson;
using System.IO;

namespace GameDataModel {
	[System.Serializable]
	public class ZonerData {
		public int ID;
		public Area Area;
		public int Base;
		public string Description;
		public string Shake;
		public int Skip;
		public int Time;
		public string Title;
		public string Treasure;
		public string View;
		public int Visible;
    }
	[System.Serializable]
	public class ZonerDataCollection : SerializableDictionary<int,ZonerData> {}


	public class ZonerDataModel : ScriptableObject
	{
		public ZonerDataCollection _ZonerData;

		private JsonData jsonData;

		/***************************** PUBLIC METHODS *****************************/

		/** Get count **/
		public int GetCount() {
			return _ZonerData.Count;
		}

		/** Get Zoner **/
		public ZonerData GetZoner(int ID) {

			if (_ZonerData == null) {
				Debug.LogError("Error");
				return null;
			}

			return _ZonerData[ID];
		} 

		[ContextMenu("Load data")]
		public void Create()
		{ 
			Start();

			ZonerDataParser importer = new ZonerDataParser(jsonData["storage"]);
            // This is null when the parser rejects the store, and the getters then throw.
            _ZonerData = importer.GetZonerData();
		}

		[ContextMenu("Test")]
		public void TestQuesData()
		{
			// Editor check that logs a few fields of one fixed entry and the entry count.
			ZonerData ch = _ZonerData[815];

			Debug.LogError(ch.Title);
			Debug.LogError(ch.Base);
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
			// A missing resource leaves targetFile null, so reading its bytes throws.
			TextAsset targetFile = Resources.Load (path, typeof(TextAsset)) as TextAsset;
			MemoryStream stream1 = new MemoryStream(targetFile.bytes);
			System.IO.StreamReader reader = new StreamReader(stream1);
			string data = string.Empty;
			while( !reader.EndOfStream)
			{
				// Lines are joined without separators, which drops line breaks the JSON does not
				// need.
				data += reader.ReadLine();
			}
			reader.Close();

			return data;
		}
	}
}
