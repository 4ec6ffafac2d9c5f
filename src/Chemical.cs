/// <summary>
/// Pairs an item sid string with an integer percentage held in persent.
/// </summary>
public struct Chemical
{
    public string sid;
    public int persent;
}
