/*
 * Contract for talking to a server about purchases: it sends a buy, fetches all orders and sends a
 * consume, reporting each result through its event.
 */
using System;
using System.Collections.Generic;

namespace IAP.IAPSystem.IAPBridge.NetworkBridge
{
    public interface INetworkBridge
    {
        event Action<WebRequestPost.WebRequestCallBackResult> BuySendComplete;

        event Action<string> GetAllOrdersComplete;

        event Action ConsumeFinish;

        int SendBuyToLocalServer(Dictionary<string, string> requestDictionary);

        void GetAllOrders(Dictionary<string, string> requestDictionary);

        void SendConsumeToLocalServer(Dictionary<string, string> requestDictionary);
    }
}
