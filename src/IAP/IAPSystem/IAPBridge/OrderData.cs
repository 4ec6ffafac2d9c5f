/*
 * Describes a purchase for statistics: its server type label, action position and sub-position,
 * bonus flag, store product name, and the price and currency from the store listing. It is built
 * from an IapItem, serialized as the developer payload, and copied into StatData for consume
 * requests.
 */
using CustomLogger;
using IAPSystem;

namespace IAP.IAPSystem.IAPBridge
{
    public class OrderData
    {
        public string type;

        public string pos;

        public string subpos;

        public string id;

        public int bonus;

        public string marketId;

        public double cost;

        public string currency;

        public OrderData()
        {
        }

        public OrderData(IapItem iapItem)
        {
            type = GetTypeOfIap(iapItem);
            pos = iapItem.ActionId;
            subpos = iapItem.ActionSubId;
            GetProductStoreInfo(iapItem);
            id = string.Empty;
            // bonus is a 0/1 flag: 1 when the item carries bonus level data, otherwise 0.
            bonus = iapItem.Bonus == null
                ? 0
                : 1;
            marketId = iapItem.CurType.IapName;
        }

        /// <summary>
        /// Leaves cost at 0 and currency null when the store has no listing for the item.
        /// </summary>
        private void GetProductStoreInfo(IapItem iapItem)
        {
            var productStoreItem = IapProductStoreExtension.GetProductStoreItem(iapItem);
            DebugLogger.Log(this, "productStoreItem: " + productStoreItem);

            if (productStoreItem == null)
            {
                return;
            }

            cost = productStoreItem.PriceDoubleText;
            currency = productStoreItem.PriceCurrencyCode;
        }

        /// <summary>
        /// Maps the digit-free type name to the server label. For example, Coins5 has type name
        /// Coins and stays "Coins", while Gems becomes "Reals". Unrecognized names give an empty
        /// string.
        /// </summary>
        public static string GetTypeOfIap(IapItem item)
        {
            var typeName = item.CurType.GetIapTypeName();

            var result = string.Empty;

            switch (typeName)
            {
                case "Coins":
                    result = "Coins";
                    break;
                case "Gems":
                    result = "Reals";
                    break;
                case "Actions":
                    result = "Promo";
                    break;
                case "BigSale":
                    result = "Bigsales";
                    break;
            }

            return result;
        }

        public override string ToString()
        {
            var returnData = "{id:" + id + " marketId:" + marketId + " type:" + type + " pos:" + pos + " subpos:"
                      + subpos + " bonus:" + bonus + " cost:" + cost + " currency:" + currency + "}";
            return returnData;
        }
    }
}
