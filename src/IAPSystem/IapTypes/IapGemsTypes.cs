/*
 * Declares the Gems product types, from Gems3 to Gems100. Each field builds its IapType from what
 * GetPropName returns for a lambda that refers to that same field.
 */
namespace IAPSystem.IapTypes
{
    public static class IapGemsTypes
    {
        #region Gems

        public static IapType Gems3 = new IapType(IapExtensions.GetPropName(() => Gems3));

        public static IapType Gems5 = new IapType(IapExtensions.GetPropName(() => Gems5));

        public static IapType Gems10 = new IapType(IapExtensions.GetPropName(() => Gems10));

        public static IapType Gems20 = new IapType(IapExtensions.GetPropName(() => Gems20));

        public static IapType Gems50 = new IapType(IapExtensions.GetPropName(() => Gems50));

        public static IapType Gems100 = new IapType(IapExtensions.GetPropName(() => Gems100));

        #endregion
    }
}
