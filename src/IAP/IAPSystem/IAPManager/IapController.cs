/*
 * Drives the server side of a purchase. Saved check-order requests are sent to the local server,
 * and when every reply in the batch has arrived, it asks for the device's orders. It then hands
 * that reply to the reward controller and sends a consume request for the orders it returns. Each
 * request is removed from the save controller by web request id as its send completes; the rest
 * stay saved and go out again with the next batch. _isBusyNow stops a new purchase from starting a
 * batch until a consume finishes.
 */
using System.Collections.Generic;
using CustomLogger;
using IAP.IAPSystem.IAPBridge.NetworkBridge;
using IAPSystem;

namespace IAP.IAPSystem.IAPManager
{
    public class IapController : IIapController
    {
        private readonly IIapSaveController _saveController;
        private readonly INetworkBridge _networkBridge;
        private readonly IRewardController _rewardController;

        /// <summary>
        /// Batch size recorded when sending; _curCountElements counts completions and the orders
        /// fetch fires when they become equal.
        /// </summary>
        private int _buyCountElements;
        private int _curCountElements;
        private bool _isBusyNow;

        public IapController()
        {
            _saveController = new IapSaveController();
            _networkBridge = new NetworkBridge();
            _rewardController = new RewardController();

            // The three bridge events chain the steps: buy completions, then the orders reply,
            // then the consume finish.
            _networkBridge.BuySendComplete += NetworkBridgeOnBuySendComplete;
            _networkBridge.GetAllOrdersComplete += NetworkBridgeOnGetAllOrdersComplete;
            _networkBridge.ConsumeFinish += NetworkBridgeOnConsumeFinish;
        }

        /// <summary>
        /// Sends every request the save controller still holds, without touching the busy flag.
        /// </summary>
        public void TrySendRequestFromStartGame()
        {
            SendAllRequestToServer();
        }

        private void NetworkBridgeOnConsumeFinish()
        {
            _isBusyNow = false;
        }

        /// <summary>
        /// The raw orders reply goes to the reward controller, and the list it then returns becomes
        /// the consume request, whose finish clears _isBusyNow.
        /// </summary>
        private void NetworkBridgeOnGetAllOrdersComplete(string s)
        {
            DebugLogger.Log(this, "NetworkBridgeOnGetAllOrdersComplete: " + s);
            _rewardController.GetReward(s);

            var orderForConsume = _rewardController.GetRewardList();

            var consumeDic = NetworkBridgeHelper.ConsumeOrders(orderForConsume);

            _networkBridge.SendConsumeToLocalServer(consumeDic);
        }

        private void NetworkBridgeOnBuySendComplete(WebRequestPost.WebRequestCallBackResult webRequestCallBackResult)
        {
            DebugLogger.Log(this, "NetworkBridgeOnBuySendComplete");
            _curCountElements++;
            // This id was stored on the saved entry in SendAllRequestToServer, which lets the
            // matching entry be removed.
            var id = webRequestCallBackResult.Id;
            _saveController.Remove(id);

            // For example, three saved requests give a batch size of 3, and the third completion
            // triggers the orders fetch.
            if (_curCountElements == _buyCountElements)
            {
                DebugLogger.Log(this, "_curCountElements == _buyCountElements");
                GetAllOrdersFromServer();
            }
        }

        private void GetAllOrdersFromServer()
        {
            DebugLogger.Log(this, "GetAllOrdersFromServer");
            var getOrdersDic = NetworkBridgeHelper.GetAllOrders();
            _networkBridge.GetAllOrders(getOrdersDic);
        }

        private void SendAllRequestToServer()
        {
            // An empty list sends nothing, so no completion and no orders fetch follow.
            var networkDicList = _saveController.GetDataList();
            _buyCountElements = networkDicList.Count;

            foreach (var dic in networkDicList)
            {                
                var webRequestId = _networkBridge.SendBuyToLocalServer(dic.RequestData);   
                // Stored on the saved entry so the completion handler can remove it by id.
                dic.WebRequestId = webRequestId;
            }
        }

        /// <summary>
        /// Ignored while a batch is in progress; otherwise resets the completion counter, saves the
        /// new check request and resends it together with any older saved ones.
        /// </summary>
        public void OnBuyComplete(IapOrderItem orderItem, IapItem iapItem)
        {
            if (_isBusyNow)
            {
                return;
            }

            DebugLogger.Log(this, "OnBuyComplete");
            _isBusyNow = true;
            _curCountElements = 0;
            var localServerBuyRequestDic = NetworkBridgeHelper.GetLocalServeyBuyRequestDic(orderItem, iapItem);
            _saveController.AddSaveData(localServerBuyRequestDic);
            DebugLogger.Log(this, "AddToSaveDicComplete");
            SendAllRequestToServer();
        }

        public void BuyEditor(IapItem item)
        {
            // Editor path: the reward is granted directly with no server round trip.
            _rewardController.GetRewardFromEditor(item);
        }
    }
}
