/*
 * Builds a FoodPlantDataCollection from the shared table through GetAnimalsData, keeping enabled
 * records whose "type" is "Tree". The whole table is validated once. Each kept record is then read
 * through its own FoodPlantJsonParserHelper, with "area" parsed inline and the in, out and price
 * maps coming from GetDictIntFromJson.
 */
using GameDataModel;
using LitJson;

public class FoodPlantDataParser
{
    private JsonData jsonData;

    public FoodPlantDataParser(JsonData jsonData)
    {
        this.jsonData = jsonData;
    }

    public FoodPlantDataCollection GetAnimalsData()
    {
        FoodPlantDataCollection data = new FoodPlantDataCollection();
        FoodPlantJsonParserHelper jsonParserHelper = new FoodPlantJsonParserHelper(jsonData);

        // Failed validation returns null rather than an empty collection.
        if (jsonParserHelper.isDataValid(jsonData) == false)
        {
            return null;
        }

        foreach (var item in jsonData.Keys)
        {
            JsonData jd = jsonData[item];
            jsonParserHelper = new FoodPlantJsonParserHelper(jd);

            // Accepts both numeric 1 and string "1", and "type" is checked only for enabled
            // records.
            bool isAvalable = jd["enabled"].ToString() == "1" ? true : false;

            if (!isAvalable || jd["type"].ToString() != "Tree")
            {
                continue;
            }

            // Some JSON keys fill differently spelled fields: "description" goes to Desctiption
            // and "experience" goes to Expirience. "area" must hold integer-text "h" and "w", or
            // int.Parse throws.
            FoodPlantData dataObject = new FoodPlantData
            {
                ID = int.Parse(item),
                Area = new Area
                {
                    H = int.Parse(jd["area"]["h"].ToString()),
                    W = int.Parse(jd["area"]["w"].ToString()),
                },
                Base = jsonParserHelper.GetIntFromJson("base"),
                Capacity = jsonParserHelper.GetIntFromJson("capacity"),
                Desctiption = jsonParserHelper.GetStringFromJson("description"),
                Expirience = jsonParserHelper.GetIntFromJson("experience"),               
                In = jsonParserHelper.GetDictIntFromJson("in"),
                Level = jsonParserHelper.GetIntFromJson("level"),
                Market = jsonParserHelper.GetIntFromJson("market"),
                Out = jsonParserHelper.GetDictIntFromJson("out"),
                Preview = jsonParserHelper.GetStringFromJson("preview"),
                Price = jsonParserHelper.GetDictIntFromJson("price"),
                Skip = jsonParserHelper.GetIntFromJson("skip"),
                SpeedUp = jsonParserHelper.GetIntFromJson("speedup"),
                Time = jsonParserHelper.GetIntFromJson("time"),
                Title = jsonParserHelper.GetStringFromJson("title"),
                Treasure = jsonParserHelper.GetStringFromJson("treasure"),
                View = jsonParserHelper.GetStringFromJson("view"),
                Visible = jsonParserHelper.GetIntFromJson("visible")
            };

            // The key string is parsed twice, once for ID and once as the collection key, so both
            // always match.
            data.Add(int.Parse(item), dataObject);
        }
        return data;
    }

}
