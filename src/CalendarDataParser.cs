/*
 * Turns the "calendar" JSON table into a CalendarDataCollection keyed by record ID, reading every
 * record with no enabled or type filter. The table is validated once through a helper built on it.
 * Each record then gets its own CalendarJsonParserHelper for the field getters.
 */
using GameDataModel;
using LitJson;

public class CalendarDataParser
{
    private JsonData calendarJsonData;

    public CalendarDataParser(JsonData jsonData)
    {
        this.calendarJsonData = jsonData;
    }

    public CalendarDataCollection GetCalendarData()
    {
        CalendarDataCollection datas = new CalendarDataCollection();
        CalendarJsonParserHelper jsonParserHelper = new CalendarJsonParserHelper(calendarJsonData);

        // Returns null, not an empty collection, when the table fails validation.
        if (jsonParserHelper.isDataValid(calendarJsonData) == false)
        {
            return null;
        }
        foreach (var item in calendarJsonData.Keys)
        {
            JsonData jd = calendarJsonData[item];
            jsonParserHelper = new CalendarJsonParserHelper(jd);

            CalendarData data = new CalendarData
            {
                ID = int.Parse(item),
                Items = jsonParserHelper.GetItems(),
                Reward = jsonParserHelper.GetIntFromJson("reward"),
                Skip = jsonParserHelper.GetIntFromJson("skip"),
                Title = jsonParserHelper.GetStringFromJson("title"),
            };
            datas.Add(int.Parse(item), data);
        }
        return datas;
    }
}
