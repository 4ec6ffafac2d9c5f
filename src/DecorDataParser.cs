/*
 * Builds a DecorDataCollection from the shared table, keeping enabled records whose "type" is
 * "Decor". After one validation of the whole table, each record gets its own
 * DecorJsonParserHelper. That helper supplies the area through GetArea, and the scalar, string and
 * price fields through the inherited getters.
 */
using GameDataModel;
using LitJson;

public class DecorDataParser
{
    private JsonData decorJsonData;

    public DecorDataParser(JsonData jsonData)
    {
        this.decorJsonData = jsonData;
    }

    public DecorDataCollection GetDecorData()
    {
        DecorDataCollection data = new DecorDataCollection();
        DecorJsonParserHelper jsonParserHelper = new DecorJsonParserHelper(decorJsonData);

        // Returns null, not an empty collection, when the table fails validation.
        if (jsonParserHelper.isDataValid(decorJsonData) == false)
        {
            return null;
        }
        foreach (var item in decorJsonData.Keys)
        {
            JsonData jd = decorJsonData[item];
            jsonParserHelper = new DecorJsonParserHelper(jd);

            // The "enabled" text must be "1", and "type" is only read when it is.
            bool isAvalable = jd["enabled"].ToString() == "1" ? true : false;

            if (!isAvalable || jd["type"].ToString() != "Decor")
            {
                continue;
            }

            // GetArea parses "area" h and w exactly as BuildingDataParser does inline, so both
            // must be integer text.
            DecorData dataObject = new DecorData
            {
                ID = int.Parse(item),
                Area = jsonParserHelper.GetArea(),
                Base = jsonParserHelper.GetIntFromJson("base"),
                Description = jsonParserHelper.GetStringFromJson("description"),
                DType = jsonParserHelper.GetIntFromJson("dtype"),
                Experience = jsonParserHelper.GetIntFromJson("experience"),
                Free = jsonParserHelper.GetIntFromJson("free"),
                Level = jsonParserHelper.GetIntFromJson("level"),              
                Preview = jsonParserHelper.GetStringFromJson("preview"),
                Price = jsonParserHelper.GetDictIntFromJson("price"),
                Skip = jsonParserHelper.GetIntFromJson("skip"),
                Title = jsonParserHelper.GetStringFromJson("title"),
                Treasure = jsonParserHelper.GetStringFromJson("treasure"),
                View = jsonParserHelper.GetStringFromJson("view"),
                Visible = jsonParserHelper.GetIntFromJson("visible"),
            };
            // The record key becomes both the ID and the dictionary key, and a non-numeric key
            // throws out of the whole parse.
            data.Add(int.Parse(item), dataObject);
        }
        return data;
    }

}
