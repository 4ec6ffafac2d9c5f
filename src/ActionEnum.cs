/// <summary>
/// Action kinds; Null comes first, so it is the default value.
/// </summary>
public enum ActionEnum
{
    Null,
    Default,
    Collect,
    Craft,
    Boost,
    Upgrade,
}
