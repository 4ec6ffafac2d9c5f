/// <summary>
/// Quest event data extended with the number of the mission it concerns.
/// </summary>
public class MissionEventArgs : QuestEventArgs
{
	public int MissionID { get; set; }
}
