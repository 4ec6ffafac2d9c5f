/*
 * Builds the form dictionaries sent to the local order server for three actions: checking a
 * purchase, listing orders and consuming orders. Each dictionary names the controller and action
 * and identifies the device by Unity's device unique identifier. Where a body is needed, it
 * carries JSON passed through WebRequestPost.EncodeBaseString. The check request embeds the item's
 * serialized OrderData as the developer payload inside the purchase data.
 */
using System.Collections.Generic;
using CustomLogger;
using IAPSystem;
using Newtonsoft.Json;
using UnityEngine;

namespace IAP.IAPSystem.IAPBridge.NetworkBridge
{
    public static class NetworkBridgeHelper
    {
        /// <summary>
        /// Constructing OrderData also looks up the store price and currency, so the payload
        /// carries cost fields when a store listing exists.
        /// </summary>
        private static string GetDeveloperPayload(IapItem iapItem)
        {
            var orderData = new OrderData(iapItem);
            var payload = JsonConvert.SerializeObject(orderData);
            return payload;
        }

        /// <summary>
        /// IapController saves the returned dictionary and sends it again with every later batch
        /// until a completion for it arrives.
        /// </summary>
        public static Dictionary<string, string> GetLocalServeyBuyRequestDic(IapOrderItem orderItem, IapItem iapItem)
        {
            var requestPurchaseData = new RequestPurchaseData();
            var purchaseData = new PurchaseData
            {
                DeveloperPayload = GetDeveloperPayload(iapItem),
                OrderId = orderItem.OrderId,
                ProductId = orderItem.ProductId,
                PurchaseToken = orderItem.PurchaseToken
            };
            requestPurchaseData.PurchaseData = purchaseData;

            // The purchase data is nested under a PurchaseData key by the RequestPurchaseData
            // envelope before encoding.
            var requestData = JsonConvert.SerializeObject(requestPurchaseData);
            var encodedData = WebRequestPost.EncodeBaseString(requestData);

            var requestDic = new Dictionary<string, string>
            {
                {"ctr", "orders"},
                {"act", "checkorder"},
                {"uID", SystemInfo.deviceUniqueIdentifier},
                {"data", encodedData}
            };
            return requestDic;
        }

        /// <summary>
        /// Carries no data field; the device id is the only thing that says whose orders to list.
        /// </summary>
        public static Dictionary<string, string> GetAllOrders()
        {
            var requestDic = new Dictionary<string, string>
            {
                {"ctr", "orders"},
                {"act", "getorders"},
                {"uID", SystemInfo.deviceUniqueIdentifier}
            };
            return requestDic;
        }

        /// <summary>
        /// The entries come from the reward controller's list after an orders reply, so each
        /// consumed order carries its statistics.
        /// </summary>
        public static Dictionary<string, string> ConsumeOrders(IEnumerable<ConsumeData> orderDataList)
        {
            var consumeRequestData = new ConsumeDataRequestData(orderDataList);
            var requestData = JsonConvert.SerializeObject(consumeRequestData);
            DebugLogger.Log(null, "requestData: " + requestData);
            var encodedData = WebRequestPost.EncodeBaseString(requestData);

            var requestDic = new Dictionary<string, string>
            {
                {"ctr", "orders"},
                {"act", "localserverconsume"},
                {"uID", SystemInfo.deviceUniqueIdentifier},
                {"data", encodedData}
            };
            return requestDic;
        }
    }
}
