/*
 * Builds the Zoner settings table from the same shared store of map objects that the Wigwam parser
 * reads. After one validity check on the whole store, it visits every top-level key. It skips
 * entries that are not enabled or not of type Zoner, and fills a ZonerData for each remaining
 * entry through a per-entry helper. Each record is keyed by the integer form of its key.
 */
using GameDataModel;
using LitJson;
using System.Linq;
using System.Collections.Generic;

public class ZonerDataParser
{
	private JsonData zonerJsonData;

	public ZonerDataParser(JsonData jsonData)
	{
		zonerJsonData = jsonData;
	}

	public ZonerDataCollection GetZonerData()
	{
		ZonerDataCollection zonerDataCollection = new ZonerDataCollection();
		ZonerJsonParserHelper zonerJsonParserHelper = new ZonerJsonParserHelper(zonerJsonData);

		// A failed check gives null, not an empty collection.
		if(!zonerJsonParserHelper.isDataValid(zonerJsonData)) {
			return null;
		}

		/*** Get ID Keys ***/
		List<string> idKeys = zonerJsonData.Keys.ToList<string>();

		foreach(string idKey in idKeys) {

			/*** Get Zoner Object ***/
			JsonData zonerObject = zonerJsonData[idKey];
			zonerJsonParserHelper = new ZonerJsonParserHelper(zonerObject);

			/*** Get enabled property ***/
			bool enabled = zonerObject["enabled"].ToString() == "1" ? true : false;

			/*** Check if it's disabled ***/
			if (!enabled) {
				// enabled is compared as its text, so 1 and "1" count as on and every other value
				// skips the entry.
				continue;
			}

			/*** Check if it's Zoner Object ***/
			if(zonerObject["type"].ToString() != "Zoner") {
				continue;
			}

			ZonerData zonerData = new ZonerData();
			// A key that is not a decimal integer throws FormatException and ends the whole parse.
			zonerData.ID = int.Parse(idKey);

			/*** Get parameters ***/
			zonerData.Area = zonerJsonParserHelper.GetArea();
			zonerData.Base = zonerJsonParserHelper.GetIntFromJson("base");
			zonerData.Description = zonerJsonParserHelper.GetStringFromJson("description");
			zonerData.Shake = zonerJsonParserHelper.GetStringFromJson("shake");
			zonerData.Skip = zonerJsonParserHelper.GetIntFromJson("skip");
			zonerData.Time = zonerJsonParserHelper.GetIntFromJson("time");
			zonerData.Title = zonerJsonParserHelper.GetStringFromJson("title");
			zonerData.Treasure = zonerJsonParserHelper.GetStringFromJson("treasure");
			zonerData.View = zonerJsonParserHelper.GetStringFromJson("view");
			zonerData.Visible = zonerJsonParserHelper.GetIntFromJson("visible");

			zonerDataCollection.Add(int.Parse(idKey), zonerData);
		}
		return zonerDataCollection;
	}
}
