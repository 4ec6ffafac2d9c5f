/// <summary>
/// What a link reward is given for; None is the zero default.
/// </summary>
public enum LinkRewardType
{
    None,
    Registration,
    LevelUp
}
