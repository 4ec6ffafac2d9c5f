/*
 * GetQuestData walks every key of the quests object and builds a fresh QuestJsonParserHelper over
 * each quest. From it, it fills a QuestData whose ID is the key parsed as an int. Missing fields
 * come back as empty strings, zeros or empty lists. GetMissions reads the nested missions object
 * the same way, one helper per mission. The finished table is keyed by quest ID.
 */
using System.Collections.Generic;
using GameDataModel;
using LitJson;

/// <summary>
/// Builds the quest table from the game data's "quests" object; missions come from each quest's
/// "missions" object, keyed by mission number.
/// </summary>
public class QuestDataJsonParser : IQuestDataParser
{
    private readonly JsonData questsJsonData;

    public QuestDataJsonParser(JsonData jsonData)
    {
        questsJsonData = jsonData;
    }

    public QuestDataCollection GetQuestData()
    {
        var questDataCollection = new QuestDataCollection();
        // This first helper is only used to check the whole object; it is replaced for each quest
        // inside the loop.
        var helper = new QuestJsonParserHelper(questsJsonData);

        // Null or empty input yields null rather than an empty collection, so callers must check
        // the result.
        if (!helper.isDataValid(questsJsonData)) return null;

        foreach (string questKey in questsJsonData.Keys)
        {
            var questJson = questsJsonData[questKey];
            helper = new QuestJsonParserHelper(questJson);

            // Each quest key must be integer text: "12" gives ID 12, while a non-numeric key makes
            // int.Parse throw.
            var questData = new QuestData
            {
                ID = int.Parse(questKey),
                parentID = helper.GetIntFromJson("parent"),
                title = helper.GetStringFromJson("title"),
                description = helper.GetStringFromJson("description"),
                type = helper.GetIntFromJson("type"),
                character = helper.GetIntFromJson("character"),
                chapter = helper.GetIntFromJson("chapter"),
                update = helper.GetStringFromJson("update"),
                dream = helper.GetDreamFromJson(questJson, "dream"),
                target = helper.GetListIntFromJson("target"),
                bonus = helper.GetBonusFromJson(questJson, "bonus"),
                missions = GetMissions(helper, questJson)
            };

            questDataCollection.Add(questData.ID, questData);
        }
        return questDataCollection;
    }

    private static List<QuestData.MissionData> GetMissions(QuestJsonParserHelper questHelper, JsonData questJson)
    {
        var missions = new List<QuestData.MissionData>();
        // The lookup is done here because Find is private to the helper. A quest with no or empty
        // missions object gets an empty list.
        var missionsJson = questJson.Keys.Contains("missions") ? questJson["missions"] : null;
        if (!questHelper.isDataValid(missionsJson)) return missions;

        foreach (string missionKey in missionsJson.Keys)
        {
            // Each mission gets its own helper, and its key becomes its ID. The "controller" and
            // "event" fields land in mis_controller and mis_event.
            var helper = new QuestJsonParserHelper(missionsJson[missionKey]);
            missions.Add(new QuestData.MissionData
            {
                ID = int.Parse(missionKey),
                title = helper.GetStringFromJson("title"),
                description = helper.GetStringFromJson("description"),
                mis_controller = helper.GetStringFromJson("controller"),
                mis_event = helper.GetStringFromJson("event"),
                need = helper.GetIntFromJson("need"),
                skip = helper.GetIntFromJson("skip"),
                find = helper.GetIntFromJson("find"),
                ontype = helper.GetIntFromJson("ontype"),
                score = helper.GetIntFromJson("score"),
                target = helper.GetListIntFromJson("target"),
                map = helper.GetListIntFromJson("map")
            });
        }
        return missions;
    }
}
