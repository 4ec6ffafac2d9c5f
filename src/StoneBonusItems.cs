/// <summary>
/// Bonus item sids with explicit, non-sequential values, so the order of the members has no effect
/// on them.
/// </summary>
public enum StoneBonusItems
{
    Astrolabe = 2719,
    Backpack = 218,
    Compass = 219,
    Diary = 212,
    Gearwheels = 2718,
    Screwdriver = 2720,
    Torch = 217,
    Map = 210,
    TubeLense = 2721,
    FlowerInGlass = 3579,
    CuriousMonkey = 3580,
    Chemists = 3581
}
