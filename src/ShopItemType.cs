/// <summary>
/// Shop item categories; Invisible is zero, so an unset field falls into it.
/// </summary>
public enum ShopItemType
{
    Invisible,
    Materials,
    FruitPlants,
    Decor,
    Production,
    Characters,
    Instruments,
    Important,
    Clothes,
    Fantasy,
    Dreams,
    Zones,
    Profit,
    Resources,
    Building,
    Animals,
    Shop,
    Furniture,
    Making
}
