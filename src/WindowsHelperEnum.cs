/// <summary>
/// Help topics keyed by window; Null is the first value, 0.
/// </summary>
public enum WindowsHelperEnum
{
    Null,
    ShopWindow,
    LumiosHelp,
    Toucans,
    GuestKickHelp,
    BackPack,
    Stock,
    Collection,
    Tradeshop,
    Map,
}
