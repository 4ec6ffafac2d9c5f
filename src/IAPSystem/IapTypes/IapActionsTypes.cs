/*
 * Declares the Actions product types, from Actions1 to Actions20. Each field builds its IapType
 * from what GetPropName returns for a lambda that refers to that same field.
 */
namespace IAPSystem.IapTypes
{
    public static class IapActionsTypes
    {
        #region Actions

        /// <summary>
        /// The lambda names the field itself, so renaming a field changes what GetPropName is
        /// given.
        /// </summary>
        public static IapType Actions1 = new IapType(IapExtensions.GetPropName(() => Actions1));

        public static IapType Actions2 = new IapType(IapExtensions.GetPropName(() => Actions2));

        public static IapType Actions3 = new IapType(IapExtensions.GetPropName(() => Actions3));

        public static IapType Actions5 = new IapType(IapExtensions.GetPropName(() => Actions5));

        public static IapType Actions10 = new IapType(IapExtensions.GetPropName(() => Actions10));

        public static IapType Actions15 = new IapType(IapExtensions.GetPropName(() => Actions15));

        public static IapType Actions20 = new IapType(IapExtensions.GetPropName(() => Actions20));

        #endregion
    }
}
