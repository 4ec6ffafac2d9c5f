/*
 * Builds a BuildingDataCollection from a JSON table of records keyed by numeric ID text. It keeps
 * only records whose "enabled" is 1 and whose "type" is "Building". GetBuildingData first
 * validates the whole table through a helper. It then makes a fresh BuildingJsonParserHelper for
 * each record, so the inherited getters read that record's own keys.
 */
using GameDataModel;
using LitJson;
public class BuildingDataParser
{
    private JsonData buildingJsonData;

    public BuildingDataParser(JsonData jsonData)
    {
        this.buildingJsonData = jsonData;
    }

    public BuildingDataCollection GetBuildingData()
    {
        BuildingDataCollection data = new BuildingDataCollection();
        BuildingJsonParserHelper jsonParserHelper = new BuildingJsonParserHelper(buildingJsonData);

        // A table that fails validation yields null rather than an empty collection, so whoever
        // stores the result has to expect null.
        if (jsonParserHelper.isDataValid(buildingJsonData) == false)
        {
            return null;
        }
        foreach (var item in buildingJsonData.Keys)
        {
            JsonData jd = buildingJsonData[item];
            jsonParserHelper = new BuildingJsonParserHelper(jd);
            // ToString compares text, so both a numeric 1 and a string "1" count as enabled.
            // "enabled" is read on every record, and "type" only on enabled ones.
            bool isAvalable = jd["enabled"].ToString() == "1" ? true : false;

            if (!isAvalable || jd["type"].ToString() != "Building")
            {
                continue;
            }

            BuildingData dataObject = new BuildingData();
            // The record key serves as both the ID and the dictionary key. A non-numeric key makes
            // int.Parse throw, which aborts the whole parse.
            dataObject.ID = int.Parse(item);
            dataObject.Area = new Area
            {
                H = int.Parse(jd["area"]["h"].ToString()),
                W = int.Parse(jd["area"]["w"].ToString()),
            };
            dataObject.Base = jsonParserHelper.GetIntFromJson("base");
            dataObject.Description = jsonParserHelper.GetStringFromJson("description");
            dataObject.Slots = jsonParserHelper.GetSlots();
            dataObject.Title = jsonParserHelper.GetStringFromJson("title");
            dataObject.View = jsonParserHelper.GetStringFromJson("view");
            dataObject.Visible = jsonParserHelper.GetIntFromJson("visible");
            
            data.Add(int.Parse(item), dataObject);
        }
        return data;
    }
  
}
