/// <summary>
/// Return, automatic or never: the choices for sending an item back to stock.
/// </summary>
public enum ReturnToStockMenuOptions
{
    Return,
    Automatic,
    DontReturn,
    CustomInfo
}
