/// <summary>
/// Kinds of achievement that IService takes to read or advance progress.
/// </summary>
public enum AchievementType
{
    Merchant,
    GardenBear,
    MoneyBag,
}
