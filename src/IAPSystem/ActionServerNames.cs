/*
 * Server type labels as string constants; Promo, Bigsales and Coins match labels produced by
 * OrderData.GetTypeOfIap.
 */
namespace IAPSystem
{
    public class ActionServerNames
    {
        public const string ActionName = "Promo";
        public const string BigsaleName = "Bigsales";
        public const string CoinsName = "Coins";
        public const string GemsName = "Gems";
    }
}
