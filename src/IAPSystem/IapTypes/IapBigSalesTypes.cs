/*
 * Declares the big sale product types, from BigSale2 to BigSale100, as public static fields. Each
 * field builds its IapType from what GetPropName returns for a lambda that refers to that same
 * field.
 */
namespace IAPSystem.IapTypes
{
    public static class IapBigSalesTypes
    {
        #region BigSales

        /// <summary>
        /// Renaming any of these fields changes what GetPropName is given, because each lambda
        /// names its own field.
        /// </summary>
        public static IapType BigSale2 = new IapType(IapExtensions.GetPropName(() => BigSale2));

        public static IapType BigSale5 = new IapType(IapExtensions.GetPropName(() => BigSale5));

        public static IapType BigSale8 = new IapType(IapExtensions.GetPropName(() => BigSale8));

        public static IapType BigSale10 = new IapType(IapExtensions.GetPropName(() => BigSale10));

        public static IapType BigSale15 = new IapType(IapExtensions.GetPropName(() => BigSale15));

        public static IapType BigSale20 = new IapType(IapExtensions.GetPropName(() => BigSale20));

        public static IapType BigSale35 = new IapType(IapExtensions.GetPropName(() => BigSale35));

        public static IapType BigSale50 = new IapType(IapExtensions.GetPropName(() => BigSale50));

        public static IapType BigSale70 = new IapType(IapExtensions.GetPropName(() => BigSale70));

        public static IapType BigSale100 = new IapType(IapExtensions.GetPropName(() => BigSale100));

        #endregion
    }
}
