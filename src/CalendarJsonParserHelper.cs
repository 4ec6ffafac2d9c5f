/*
 * Extends JsonParserHelper for calendar records with GetItems, which turns the nested "items"
 * object into a two-level integer map.
 */
using GameDataModel;
using LitJson;

public class CalendarJsonParserHelper : JsonParserHelper
{
    public CalendarJsonParserHelper(JsonData dataToSearch)
    {
        this.dataToSearch = dataToSearch;
    }

    /// <summary>
    /// получить обьекты
    /// </summary>
    /// <returns></returns>
    public DictInt_DictIntInt GetItems()
    {
        DictInt_DictIntInt dict = new DictInt_DictIntInt();

        // The inner helper points at "items", so for key "1" the entry Items[1] holds whatever
        // GetDictIntFromJson makes of "items"["1"].
        CalendarJsonParserHelper helper = new CalendarJsonParserHelper(dataToSearch["items"]);
        foreach (var key in dataToSearch["items"].Keys)
        {
            dict.Add(int.Parse(key), helper.GetDictIntFromJson(key));
        }

        return dict;
    }
}
