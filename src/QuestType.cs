/// <summary>
/// Quest type codes kept as strings; 2, 4 and 6 match the chapter types QuestManager switches on.
/// </summary>
public static class QuestType
{
	public static string Quest = "0";

	public static string Message = "1";

	public static string StartMission = "2";

	public static string Reminder = "3";

	public static string EndMission = "4";

	public static string Secret = "5";

	public static string Story = "6";

	public static string Narrative = "7";
}
