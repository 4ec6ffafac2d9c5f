/*
 * Extends JsonParserHelper for decor records with GetArea, which builds an Area from the record's
 * "area" object. Both "h" and "w" must be integer text, or int.Parse throws.
 */
using GameDataModel;
using LitJson;

public class DecorJsonParserHelper : JsonParserHelper
{
    public DecorJsonParserHelper(JsonData dataToSearch)
    {
        this.dataToSearch = dataToSearch;
    }

    public Area GetArea()
    {
        return new Area
        {
            H = int.Parse(dataToSearch["area"]["h"].ToString()),
            W = int.Parse(dataToSearch["area"]["w"].ToString()),
        };
    }
}
