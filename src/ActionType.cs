/// <summary>
/// Offer kinds; Bigsale, Sales and Bulks are pinned at 10 to 12, leaving 9 unnamed.
/// </summary>
public enum ActionType
{
    Promo,
    Unique,
    Premium,
    Disposable,                                                                  
    VIP,
    Unlimited,    
    Referal,
    Structure,
    ToReturn,
    Bigsale =10,
    Sales = 11,
    Bulks = 12,
}
