/// <summary>
/// Side a treasure drops to: random, right or left.
/// </summary>
public enum TreasureDropSide
{
    Random,
    Right,
    Left
}
