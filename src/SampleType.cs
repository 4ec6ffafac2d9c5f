/// <summary>
/// Kinds of sample: feed, food plant, daily quest, material or notification.
/// </summary>
public enum SampleType
{
    Feed,
    FoodPlant,
    DailyQuest,
    Material,
    Notification
}
