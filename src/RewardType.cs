/// <summary>
/// Reward colour kinds, with none as the zero default.
/// </summary>
public enum RewardType
{
    none,
    yellow,
    mixed,
    green
}
