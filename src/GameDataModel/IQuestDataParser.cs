/*
 * Source of parsed quest data as a QuestDataCollection.
 */
namespace GameDataModel {
    public interface IQuestDataParser {
        QuestDataCollection GetQuestData();
    }
}
