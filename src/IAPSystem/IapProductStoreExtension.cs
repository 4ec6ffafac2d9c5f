/*
 * Looks up price text for purchase items in the store product list held by IapManager. Both public
 * price methods map an item to its product id and go through GetCostPrice. That method returns the
 * store's formatted price, or a dollar price built from the digits in the id when the id is absent
 * from the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Random = System.Random;

namespace IAPSystem
{
    public static class IapProductStoreExtension
    {
        public static string GetSimpleCostPrice(IIapItem item)
        {
            string name = item.GetIapType().IapName;
            name = GetCostPrice(name);
            return name;
        }

        public static string GetAdditionalCostPrice(IIapOldPrice itemOldPrice)
        {
            string name = itemOldPrice.GetOldPriceType().IapName;
            name = GetCostPrice(name);
            return name;
        }

        private static string GetCostPrice(string name)
        {
            List<IapProductStoreItem> productStoreItems = IapManager.Instance.GetIapProducts();
            foreach (var productStoreItem in productStoreItems)
            {
                if (productStoreItem.ProductId != name) continue;
                // The first product with a matching id wins.
                return productStoreItem.PriceWithFormat;
            }

            name = GetDefaultName(name);
            return name;
        }

        private static string GetDefaultName(string str)
        {
            string text = Regex.Replace(str, "[^\\d]", "");
            // All digits in the id are joined, e.g. "gold_5" gives 5 and the price "4.99$"; an id
            // with no digits throws FormatException.
            int number = int.Parse(text);
            float defaultPrice = number - 0.01f;
            string name = defaultPrice + "$";
            return name;
        }

        public static IapProductStoreItem GetProductStoreItem(IapItem item)
        {
            string iapName = item.CurType.IapName;
            CustomLogger.DebugLogger.Log(null, " GetProductStoreItem Name: " + iapName, CustomLogger.LogColor.Coral);
            List<IapProductStoreItem> productItemList = IapManager.Instance.GetIapProducts();
            CustomLogger.DebugLogger.Log(null, " productItemList Count: " + productItemList.Count, CustomLogger.LogColor.Coral);
            // Returns null when no product has the item's id.
            IapProductStoreItem productStoreItem = productItemList.FirstOrDefault(prodItem => prodItem.ProductId == iapName);
            return productStoreItem;
        }
    }
}
