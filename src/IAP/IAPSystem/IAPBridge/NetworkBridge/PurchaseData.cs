/*
 * Holds one store purchase (product, token, developer payload and order id). It is filled either
 * from LitJson data or through an object initializer.
 */
using System.Text;
using LitJson;

namespace IAP.IAPSystem.IAPBridge.NetworkBridge
{
    public class PurchaseData
    {
        public string ProductId;
        public string PurchaseToken;
        public string DeveloperPayload;
        public string OrderId;

        /// <summary>
        /// Reads the four values by exact key names, each converted with ToString.
        /// </summary>
        public PurchaseData(JsonData sourceData)
        {
            ProductId = sourceData["ProductId"].ToString();
            PurchaseToken = sourceData["PurchaseToken"].ToString();
            DeveloperPayload = sourceData["DeveloperPayload"].ToString();
            OrderId = sourceData["OrderId"].ToString();
        }

        /// <summary>
        /// Used with object initializers in NetworkBridgeHelper.
        /// </summary>
        public PurchaseData()
        {
        }

        /// <summary>
        /// Builds a single-line dump of all four fields for logging; RequestPurchaseData.ToString
        /// appends it.
        /// </summary>
        public override string ToString()
        {
            var returnStr = new StringBuilder();
            returnStr.Append("ProductId: ");
            returnStr.Append(ProductId);
            returnStr.Append(" PurchaseToken: ");
            returnStr.Append(PurchaseToken);
            returnStr.Append(" DeveloperPayload: ");
            returnStr.Append(DeveloperPayload);
            returnStr.Append(" OrderId: ");
            returnStr.Append(OrderId);

            return returnStr.ToString();
        }
    }
}
