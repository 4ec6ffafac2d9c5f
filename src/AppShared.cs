/// <summary>
/// Currency names whose values are the matching Sid constants, castable either way.
/// </summary>
public static class AppShared
{
    public enum CurrenciesEnum
    {
        COINS = Sid.Coin,
        CH = Sid.Gem,
        EXP = Sid.Exp,
    }
}
