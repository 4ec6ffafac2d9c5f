// Stand-in for the Facebook SDK's FB entry point: Init calls back, nobody is logged in, logins and requests end as cancelled ones.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn => false;

        public static void Init(Action onInitComplete = null, Action<bool> onHideUnity = null, string authResponse = null)
        {
            IsInitialized = true;
            onInitComplete?.Invoke();
        }

        public static void ActivateApp()
        {
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, Action<ILoginResult> callback)
        {
            callback(new CancelledResult());
        }

        public static void LogInWithPublishPermissions(IEnumerable<string> permissions, Action<ILoginResult> callback)
        {
            callback(new CancelledResult());
        }

        public static void LogOut()
        {
        }

        public static void API(string query, HttpMethod method, Action<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            callback?.Invoke(new CancelledResult());
        }

        public static void AppRequest(string message, IEnumerable<string> to, IEnumerable<object> filters, IEnumerable<string> excludeIds, int? maxRecipients, string data, string title, Action<IAppRequestResult> callback)
        {
            callback(new CancelledResult());
        }

        public static void AppRequest(string message, OGActionType actionType, string objectId, IEnumerable<string> to, string data, string title, Action<IAppRequestResult> callback)
        {
            callback(new CancelledResult());
        }

        public static void AppRequest(string message, OGActionType actionType, string objectId, IEnumerable<object> filters, IEnumerable<string> excludeIds, int? maxRecipients, string data, string title, Action<IAppRequestResult> callback)
        {
            callback(new CancelledResult());
        }

        public static void ShareLink(Uri contentURL, string contentTitle, string contentDescription, Uri photoURL, Action<IResult> callback)
        {
            callback?.Invoke(new CancelledResult());
        }

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
        }

        public static void LogPurchase(float logPurchase, string currency = null, Dictionary<string, object> parameters = null)
        {
        }

        public static class Mobile
        {
            public static void AppInvite(Uri appLinkUrl, Uri previewImageUrl, Action<IAppInviteResult> callback)
            {
                callback(new CancelledResult());
            }
        }
    }
}
