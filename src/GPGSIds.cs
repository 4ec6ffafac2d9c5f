/// <summary>
/// Google Play Games achievement and leaderboard ID strings kept as constants, so calls into the
/// plugin use names instead of repeating raw ID text.
/// </summary>
public static class GPGSIds
{
    public const string achievement_baker = "YOUR_ACHIEVEMENT_ID_BAKER";
    public const string achievement_friend_of_animals = "YOUR_ACHIEVEMENT_ID_FRIEND_OF_ANIMALS";
    public const string achievement_woodcutter = "YOUR_ACHIEVEMENT_ID_WOODCUTTER";
    public const string achievement_quarryman = "YOUR_ACHIEVEMENT_ID_QUARRYMAN";
    public const string achievement_striped_feathers = "YOUR_ACHIEVEMENT_ID_STRIPED_FEATHERS";
    public const string achievement_hunter = "YOUR_ACHIEVEMENT_ID_HUNTER";
    public const string achievement_fast = "YOUR_ACHIEVEMENT_ID_FAST";
    public const string achievement_successful_trader = "YOUR_ACHIEVEMENT_ID_SUCCESSFUL_TRADER";
    public const string achievement_haymaker = "YOUR_ACHIEVEMENT_ID_HAYMAKER";
    public const string achievement_warming = "YOUR_ACHIEVEMENT_ID_WARMING";
    public const string achievement_clatter_of_hooves = "YOUR_ACHIEVEMENT_ID_CLATTER_OF_HOOVES";
    /// <summary>
    /// Leaderboard IDs sit among the achievement IDs, and their order has no effect because each is
    /// used by name. As const fields, their text is copied into calling code at compile time, so
    /// changing one needs the dependent assemblies rebuilt.
    /// </summary>
    public const string leaderboard_best_farmer = "YOUR_LEADERBOARD_ID_BEST_FARMER";
    public const string achievement_cultivator = "YOUR_ACHIEVEMENT_ID_CULTIVATOR";
    public const string leaderboard_the_great_sage = "YOUR_LEADERBOARD_ID_THE_GREAT_SAGE";
    public const string leaderboard_trading_master = "YOUR_LEADERBOARD_ID_TRADING_MASTER";
}
