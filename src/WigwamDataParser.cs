/*
 * Builds the Wigwam settings table from the JSON object that holds all stored map objects. The
 * constructor keeps that object. GetWigwamData checks it once, then walks every top-level key. For
 * each entry it makes a fresh helper that reads the fields, fills a WigwamData and adds it under
 * the key parsed as an integer. Entries that are not enabled, or whose type is not Wigwam, are
 * skipped, so the result holds only one kind of object from a shared store.
 */
using GameDataModel;
using LitJson;
using System.Collections.Generic;
using System.Linq;

public class WigwamDataParser
{
	private JsonData wigwamJsonData;

	public WigwamDataParser(JsonData jsonData)
	{
		wigwamJsonData = jsonData;
	}

	public WigwamDataCollection GetWigwamData()
	{
		WigwamDataCollection wnwgamDataCollection = new WigwamDataCollection();
		// This helper wraps the whole store only for the validity check below; each entry gets its
		// own helper in the loop.
		WigwamJsonParserHelper wigwamJsonParserHelper = new WigwamJsonParserHelper(wigwamJsonData);

		// A failed check returns null rather than an empty collection, so callers must handle
		// null.
		if(!wigwamJsonParserHelper.isDataValid(wigwamJsonData)) {
			return null;
		}

		/*** Get ID Keys ***/
		List<string> idKeys = wigwamJsonData.Keys.ToList<string>();

		foreach(string idKey in idKeys) {

			/*** Get Wigwam Object ***/
			JsonData wigwamObject = wigwamJsonData[idKey];
			// Every field lookup below reads from the current entry through this helper.
			wigwamJsonParserHelper = new WigwamJsonParserHelper(wigwamObject);

			/*** Get enabled property ***/
			bool enabled = wigwamObject["enabled"].ToString() == "1" ? true : false;

			/*** Check if it's disabled ***/
			if (!enabled) {
				// enabled is compared as text, so both 1 and "1" count as enabled and any other
				// value skips the entry here.
				continue;
			}

			/*** Check if it's Wigwam Object ***/
			if(wigwamObject["type"].ToString() != "Wigwam") {
				continue;
			}

			WigwamData wigwamData = new WigwamData();
			// Keys must be decimal integers, e.g. "288" gives ID 288; a key that is not a number
			// throws FormatException and ends the whole parse.
			wigwamData.ID = int.Parse(idKey);

			/*** Get parameters ***/
			wigwamData.Area = wigwamJsonParserHelper.GetArea();
			wigwamData.Base = wigwamJsonParserHelper.GetIntFromJson("base");
			wigwamData.Description = wigwamJsonParserHelper.GetStringFromJson("description");
			wigwamData.Energy = wigwamJsonParserHelper.GetIntFromJson("energy");
			wigwamData.Level = wigwamJsonParserHelper.GetIntFromJson("level");
			wigwamData.Out = wigwamJsonParserHelper.GetDictIntFromJson("outs");
			wigwamData.Preview = wigwamJsonParserHelper.GetStringFromJson("preview");
			wigwamData.Price = wigwamJsonParserHelper.GetDictIntFromJson("price");
			wigwamData.Time = wigwamJsonParserHelper.GetIntFromJson("time");
			wigwamData.Title = wigwamJsonParserHelper.GetStringFromJson("title");
			wigwamData.Treasure = wigwamJsonParserHelper.GetStringFromJson("treasure");
			wigwamData.View = wigwamJsonParserHelper.GetStringFromJson("view");
			wigwamData.Visible = wigwamJsonParserHelper.GetIntFromJson("visible");

			wnwgamDataCollection.Add(int.Parse(idKey), wigwamData);
		}
		return wnwgamDataCollection;
	}
}
