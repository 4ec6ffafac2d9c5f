/*
 * Sends purchase, consume, order-list and error-report requests to the game server as
 * WebRequestPost socket requests. Each public send method passes a dictionary of request fields
 * and a callback. The callback casts its argument to the request result and raises the matching
 * public event. Callers therefore subscribe to BuySendComplete, GetAllOrdersComplete or
 * ConsumeFinish before sending. Only the buy request returns an id to the caller.
 */
using System;
using System.Collections.Generic;

namespace IAP.IAPSystem.IAPBridge.NetworkBridge
{
    public class NetworkBridge : INetworkBridge
    {
        private void SendBuyToLocalServerRequest(object obj)
        {
			CustomLogger.DebugLogger.Log(this,
				"SendBuyToLocalServerRequest: ", CustomLogger.LogColor.Coral
			);
            // The callback argument must be a WebRequestCallBackResult, or the cast throws
            // InvalidCastException.
            WebRequestPost.WebRequestCallBackResult requestCallBack = (WebRequestPost.WebRequestCallBackResult)obj;
            OnBuySendComplete(requestCallBack);
        }

        public int SendBuyToLocalServer(Dictionary<string, string> requestDictionary)
        {
			CustomLogger.DebugLogger.Log(this,
				"SendBuyToLocalServer: ", CustomLogger.LogColor.Coral
			);
            WebRequestResult result = WebRequestPost.StartSocketWebRequest(
                    requestDictionary,
                    WebRequestPost.RouteType.NULL,
                    new MainThread.Function(SendBuyToLocalServerRequest)
                );
            // Returns the started request's id; the completion event carries only the result.
            return result.id;
        }

        public event Action<WebRequestPost.WebRequestCallBackResult> BuySendComplete;

        private void OnBuySendComplete(WebRequestPost.WebRequestCallBackResult requestCallBack)
        {
			CustomLogger.DebugLogger.Log(this,
				"OnBuySendComplete: ", CustomLogger.LogColor.Coral
			);
            // Nothing is raised when there are no subscribers.
            if (BuySendComplete != null) BuySendComplete(requestCallBack);
        }

        public event Action<string> GetAllOrdersComplete;

        private void OnGetAllOrdersComplete(WebRequestPost.WebRequestCallBackResult requestCallBack)
        {
			CustomLogger.DebugLogger.Log(this,
				"OnGetAllOrdersComplete: ", CustomLogger.LogColor.Coral
			);
            // Subscribers receive the result's string form, not the result object.
            if (GetAllOrdersComplete != null) GetAllOrdersComplete(requestCallBack.ToString());
        }

        private void GetAllOrdersRequest(object obj)
        {
			CustomLogger.DebugLogger.Log(this,
				"GetAllOrdersRequest: ", CustomLogger.LogColor.Coral
			);
            WebRequestPost.WebRequestCallBackResult requestCallBack = (WebRequestPost.WebRequestCallBackResult)obj;
            OnGetAllOrdersComplete(requestCallBack);
        }

        public void GetAllOrders(Dictionary<string, string> requestDictionary)
        {
			CustomLogger.DebugLogger.Log(this,
				"GetAllOrders: ", CustomLogger.LogColor.Coral
			);
            WebRequestPost.StartSocketWebRequest(requestDictionary, WebRequestPost.RouteType.NULL, new MainThread.Function(GetAllOrdersRequest));
        }

        public event Action ConsumeFinish;
        /// <summary>
        /// Protected virtual, so subclasses may override it; the result is dropped because
        /// ConsumeFinish takes no arguments.
        /// </summary>
        protected virtual void OnConsumeFinish(WebRequestPost.WebRequestCallBackResult requestCallBack)
        {
			CustomLogger.DebugLogger.Log(this,
				"OnConsumeFinish: ", CustomLogger.LogColor.Coral
			);
            if (ConsumeFinish != null) ConsumeFinish();
        }

        private void SendConsumeToLocalServerRequest(object obj)
        {
			CustomLogger.DebugLogger.Log(this,
				"SendConsumeToLocalServerRequest: ", CustomLogger.LogColor.Coral
			);
            // Same cast as the other callbacks: any other argument type throws
            // InvalidCastException.
            WebRequestPost.WebRequestCallBackResult requestCallBack = (WebRequestPost.WebRequestCallBackResult)obj;
            OnConsumeFinish(requestCallBack);
        }
        
        public void SendConsumeToLocalServer(Dictionary<string, string> requestDictionary)
        {
			CustomLogger.DebugLogger.Log(this,
				"SendConsumeToLocalServer: ", CustomLogger.LogColor.Coral
			);
            WebRequestPost.StartSocketWebRequest(requestDictionary, WebRequestPost.RouteType.NULL, new MainThread.Function(SendConsumeToLocalServerRequest));
        }

        public static void SendInitError(string message)
        {
            // The user's id and alias come from the SocialNetworking singleton, which must be set
            // up before an error is reported; the email is always sent empty.
            Dictionary<string, string> requestDictionary = new Dictionary<string, string>
            {
                { "ctr", "user" },
                { "act", "report" },
                { "uID", SocialNetworking.instance.UserId },
                { "aka", SocialNetworking.instance.UserAka },
                { "email", string.Empty },
                { "msg", message },
                { "type", "System.Error.Iap" }
            };
            // Static, so an error can be reported without a NetworkBridge instance; completion
            // only logs and raises no event.
            WebRequestPost.StartSocketWebRequest(requestDictionary, WebRequestPost.RouteType.NULL, new MainThread.Function(SendInitErrorComplete));
        }

        private static void SendInitErrorComplete(object parameter)
        {
            // Throws if the response arrives as null.
            UnityEngine.Debug.LogError(parameter.ToString());
        }
    }
}
