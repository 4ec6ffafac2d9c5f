/*
 * Parses the "crafting" JSON table into a CraftingDataCollection keyed by recipe ID, skipping
 * records whose "enabled" isn't 1. No "type" field is checked, so every enabled record becomes a
 * CraftingData. The table is validated once, then each record is read through its own
 * CraftingJsonParserHelper.
 */
using GameDataModel;
using LitJson;

public class CraftingDataParser
{
    private JsonData craftJsonData;

    public CraftingDataParser(JsonData jsonData)
    {
        this.craftJsonData = jsonData;
    }

    public CraftingDataCollection GetCraftingData()
    {
        CraftingDataCollection datas = new CraftingDataCollection();
        CraftingJsonParserHelper jsonParserHelper = new CraftingJsonParserHelper(craftJsonData);

        // Failed validation returns null, which the model then stores as its collection.
        if (jsonParserHelper.isDataValid(craftJsonData) == false)
        {
            return null;
        }
        foreach (var item in craftJsonData.Keys)
        {
            JsonData jd = craftJsonData[item];
            jsonParserHelper = new CraftingJsonParserHelper(jd);

            // Text comparison accepts both 1 and "1", and every record must carry an "enabled"
            // key.
            bool isAvalable = jd["enabled"].ToString() == "1" ? true : false;

            if (!isAvalable)
            {
                continue;
            }
            CraftingData data = new CraftingData
            {
                ID = int.Parse(item),      
                Building = jsonParserHelper.GetListIntFromJson("building"),
                Count = jsonParserHelper.GetIntFromJson("count"),
                Items = jsonParserHelper.GetDictIntFromJson("items"),
                Out = jsonParserHelper.GetIntFromJson("out"),
                Time = jsonParserHelper.GetIntFromJson("time"),
                Title = jsonParserHelper.GetStringFromJson("title"),
                Treasure = jsonParserHelper.GetStringFromJson("treasure"),
            };
            datas.Add(int.Parse(item), data);
        }
        return datas;
    }
}
