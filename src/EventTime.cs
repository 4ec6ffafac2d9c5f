/// <summary>
/// Marks whether something refers to an event's start or its finish.
/// </summary>
public enum EventTime
{
    start,
    finish
}
