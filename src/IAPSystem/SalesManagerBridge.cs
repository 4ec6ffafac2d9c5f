/*
 * Forwards completed purchases to SalesManager. One overload routes by the item's IapType name.
 * The other routes by a type word parsed from a product id, and it first raises OnIapBuyComplete
 * with the order.
 */
using System;
using CustomLogger;
using IAP.IAPSystem.IAPBridge;

namespace IAPSystem
{
    public class SalesManagerBridge
    {
        public static event Action<OrderData> OnIapBuyComplete;

        public static void IapBuyComplete(IapItem item)
        {
            // The action id is lowercased before being passed on.
            var actionName = item.ActionId.ToLower();

            // Only Actions and BigSale names act here; coin and gem types do nothing.
            switch (item.CurType.GetIapTypeName())
            {
                case "Actions":
                    SalesManager.Instance.BuyAction(actionName);
                    break;
                case "BigSale":
                    SalesManager.Instance.BuyBigsale(actionName);
                    break;
            }
        }

        public static void IapBuyComplete(string saleId, string productId, OrderData order)
        {
            // For example, "a.b.c.pack_5_gems" gives "gems" and calls BuyGems; any other word only
            // raises the event.
            var type = IapExtensions.GetTypeForStatistics(productId);

            DebugLogger.Log(null, "type:" + type);

            // Subscribers see the order before the sale is applied.
            if (OnIapBuyComplete != null)
            {
                OnIapBuyComplete(order);
            }
            
            switch (type)
            {
                case "actions":
                    SalesManager.Instance.BuyAction(saleId);
                    break;
                case "bigsale":
                    SalesManager.Instance.BuyBigsale(saleId);
                    break;
                case "coins":
                    SalesManager.Instance.BuyCoins();
                    break;
                case "gems":
                    SalesManager.Instance.BuyGems();
                    break;
            }
        }
    }
}
