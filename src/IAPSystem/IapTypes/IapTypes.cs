/*
 * IapType wraps a name taken from a static field, such as Coins5, and derives the names used
 * elsewhere: the store product id, the digit-free type name and a capitalized form. IapCoinsTypes
 * declares the coin products. Each field passes its own name through GetPropName, so renaming a
 * field changes its product id.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

namespace IAPSystem.IapTypes
{
    public struct IapType
    {
        private readonly string _iapName;

        public IapType(string iapName) : this()
        {
            _iapName = iapName;
        }

        public string IapName
        {
            get { return GetIapName(); }
        }

        /// <summary>
        /// "Test" and the Android test product id both map to "android.test.purchased"; names
        /// already containing an underscore are returned unchanged.
        /// </summary>
        private string GetIapName()
        {
            var defaultLoadType = _iapName;
            if (defaultLoadType == "Test")
            {
                return "android.test.purchased";
            }
            if (defaultLoadType == "android.test.purchased")
            {
                return "android.test.purchased";
            }
            if (defaultLoadType.Contains("_"))
            {
                return defaultLoadType;
            }
            // Otherwise digits go first and lowercased letters after an underscore: "Coins100"
            // gives "100" + "_" + "coins" = "100_coins".
            var numbers = Regex.Replace(defaultLoadType, "[^\\d]", string.Empty);
            var letters = Regex.Replace(defaultLoadType, "[\\d]", string.Empty);
            var lowerLeters = letters.ToLower();
            var result = numbers + "_" + lowerLeters;

            return result;
        }

        /// <summary>
        /// Strips digits, so "Coins5" gives "Coins", the key OrderData.GetTypeOfIap switches on;
        /// underscore names pass through unchanged.
        /// </summary>
        public string GetIapTypeName()
        {
            var defaultLoadType = _iapName;
            if (defaultLoadType.Contains("_"))
            {
                return defaultLoadType;
            }
            var letters = Regex.Replace(defaultLoadType, "[\\d]", string.Empty);
            return letters;
        }

        /// <summary>
        /// Removes lowercase ASCII letters, then capitalizes the first remaining char, so "Coins5"
        /// gives "C5"; an input that leaves nothing makes FirstCharToUpper throw.
        /// </summary>
        public string GetIapTypeNameGooglePlayName()
        {
            var defaultLoadType = _iapName;
            var letters = Regex.Replace(defaultLoadType, "[a-z]", string.Empty);
            letters = FirstCharToUpper(letters);
            return letters;
        }

        /// <summary>
        /// First() throws on an empty string.
        /// </summary>
        public static string FirstCharToUpper(string input)
        {
            var first = input.First();
            return first.ToString().ToUpper() + input.Substring(1);
        }
    }

    /// <summary>
    /// GetStaticTypes finds these fields by reflection because the class is static in
    /// IAPSystem.IapTypes.
    /// </summary>
    public static class IapCoinsTypes
    {
        #region Coins

        public static IapType Coins2 = new IapType(IapExtensions.GetPropName(() => Coins2));

        public static IapType Coins3 = new IapType(IapExtensions.GetPropName(() => Coins3));

        public static IapType Coins5 = new IapType(IapExtensions.GetPropName(() => Coins5));

        public static IapType Coins10 = new IapType(IapExtensions.GetPropName(() => Coins10));

        public static IapType Coins20 = new IapType(IapExtensions.GetPropName(() => Coins20));

        public static IapType Coins50 = new IapType(IapExtensions.GetPropName(() => Coins50));

        public static IapType Coins100 = new IapType(IapExtensions.GetPropName(() => Coins100));

        #endregion
    }
}
