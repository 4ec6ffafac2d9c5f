/// <summary>
/// Month numbers starting at 1: January is 1, December 12.
/// </summary>
public enum CalendarMonth
{
    January = 1,
    February,
    March,
    April,
    May,
    June,
    July,
    August,
    September,
    October,
    November,
    December,
}
