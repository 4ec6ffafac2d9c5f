// Stand-in for the Facebook SDK's FB entry point: Init calls back; a login (read or publish permissions) succeeds as this device's
// account (FacebookAccounts) and holds until LogOut; the Graph API answers the profile, picture, friends and feed paths with the raw
// JSON Facebook gives; app requests, shares and invites succeed for the recipients the game names.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace Facebook.Unity
{
    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn => AccessToken.CurrentAccessToken != null;

        /// <summary>
        /// The onHideUnity and authResponse arguments are ignored here, whereas the real SDK can
        /// call onHideUnity when its own UI covers the game.
        /// </summary>
        public static void Init(Action onInitComplete = null, Action<bool> onHideUnity = null, string authResponse = null)
        {
            IsInitialized = true;
            onInitComplete?.Invoke();
        }

        /// <summary>
        /// This body is empty here; the real SDK reports the app's activation to Facebook.
        /// </summary>
        public static void ActivateApp()
        {
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, Action<ILoginResult> callback)
        {
            callback(LogIn(permissions));
        }

        public static void LogInWithPublishPermissions(IEnumerable<string> permissions, Action<ILoginResult> callback)
        {
            callback(LogIn(permissions));
        }

        // The permissions asked for are granted on top of those granted before.
        static Result LogIn(IEnumerable<string> permissions)
        {
            // No login dialog is shown and every permission asked for is granted, whereas with the
            // real SDK the player sees a dialog and may cancel or decline permissions.
            var id = FacebookAccounts.LogIn()["id"].ToString();
            var granted = (AccessToken.CurrentAccessToken?.Permissions ?? new string[0]).Union(permissions).ToList();
            AccessToken.CurrentAccessToken = new AccessToken(id, granted);
            UnityEngine.Debug.Log("Facebook: logged in as " + id);
            return new Result(new JsonObject { ["user_id"] = id, ["granted_permissions"] = string.Join(",", granted), ["access_token"] = Guid.NewGuid().ToString("N") }.ToJsonString());
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
        }

        public static void API(string query, HttpMethod method, Action<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            var token = AccessToken.CurrentAccessToken;
            var parts = query.Split('?');
            var path = parts[0].Trim('/').Split('/');
            var account = token == null ? null : FacebookAccounts.Find(path[0] == "me" ? token.UserId : path[0]);
            var edge = path.Length > 1 ? path[1] : "";
            JsonNode answer = null;
            if (account != null && method == HttpMethod.GET && edge == "")
            {
                var fields = parts.Length > 1 ? parts[1].Split('&').Where(p => p.StartsWith("fields=")).SelectMany(p => p.Substring(7).Split(',')) : new[] { "id", "name" };
                var name = account["name"].ToString();
                var known = new Dictionary<string, string> { ["id"] = account["id"].ToString(), ["name"] = name, ["first_name"] = name.Split(' ')[0], ["last_name"] = name.Contains(' ') ? name.Substring(name.IndexOf(' ') + 1) : "" };
                var profile = new JsonObject();
                foreach (var field in fields.Where(known.ContainsKey)) profile[field] = known[field];
                answer = profile;
            }
            else if (account != null && method == HttpMethod.GET && edge == "picture")
                answer = new JsonObject { ["data"] = new JsonObject { ["is_silhouette"] = true, ["url"] = "" } };
            else if (account != null && method == HttpMethod.GET && edge == "friends")
            {
                var friends = FacebookAccounts.FriendsOf(account["id"].ToString());
                answer = new JsonObject
                {
                    ["data"] = new JsonArray(friends.Select(f => (JsonNode)new JsonObject { ["name"] = f["name"].ToString(), ["id"] = f["id"].ToString() }).ToArray()),
                    ["summary"] = new JsonObject { ["total_count"] = friends.Length }
                };
            }
            else if (account != null && method == HttpMethod.POST && edge == "feed")
            {
                string Form(string key) => formData != null && formData.TryGetValue(key, out var v) ? v : null;
                answer = new JsonObject { ["id"] = FacebookAccounts.Post(account["id"].ToString(), token.UserId, Form("message"), Form("link")) };
            }
            UnityEngine.Debug.Log("Facebook: " + method + " " + query + (answer == null ? " refused" : " answered"));
            callback?.Invoke(answer == null ? new Result(null, token == null ? "An active access token must be used to query information about the current user." : "Unsupported " + method + " request: " + query)
                : new Result(answer.ToJsonString()));
        }

        // The request, with its title and message, goes to the recipients named (none named: those the player would pick, here nobody).
        static Result Request(string title, string message, IEnumerable<string> to, IEnumerable<string> excludeIds)
        {
            if (AccessToken.CurrentAccessToken == null) return new Result(null, "An active access token must be used.");
            var recipients = (to ?? new string[0]).Except(excludeIds ?? new string[0]).ToArray();
            UnityEngine.Debug.Log("Facebook: app request \"" + title + "\" \"" + message + "\" to " + string.Join(",", recipients));
            return new Result(new JsonObject { ["request"] = DateTime.UtcNow.Ticks.ToString(), ["to"] = new JsonArray(recipients.Select(r => (JsonNode)r).ToArray()) }.ToJsonString());
        }

        /// <summary>
        /// The filters, maxRecipients and data arguments are ignored and no dialog opens, unlike
        /// the real SDK, where the player picks or confirms the recipients.
        /// </summary>
        public static void AppRequest(string message, IEnumerable<string> to, IEnumerable<object> filters, IEnumerable<string> excludeIds, int? maxRecipients, string data, string title, Action<IAppRequestResult> callback)
        {
            callback(Request(title, message, to, excludeIds));
        }

        public static void AppRequest(string message, OGActionType actionType, string objectId, IEnumerable<string> to, string data, string title, Action<IAppRequestResult> callback)
        {
            callback(Request(title, message, to, null));
        }

        public static void AppRequest(string message, OGActionType actionType, string objectId, IEnumerable<object> filters, IEnumerable<string> excludeIds, int? maxRecipients, string data, string title, Action<IAppRequestResult> callback)
        {
            callback(Request(title, message, null, excludeIds));
        }

        // A share is a post with the link on the player's own feed.
        public static void ShareLink(Uri contentURL, string contentTitle, string contentDescription, Uri photoURL, Action<IResult> callback)
        {
            // No share dialog is shown and contentTitle and photoURL are ignored, whereas the real
            // SDK lets the player edit or cancel the share.
            var token = AccessToken.CurrentAccessToken;
            var posted = token == null ? null : FacebookAccounts.Post(token.UserId, token.UserId, contentDescription, contentURL?.ToString());
            UnityEngine.Debug.Log("Facebook: share " + contentURL + (posted == null ? " refused" : " posted"));
            callback?.Invoke(posted == null ? new Result(null, "An active access token must be used.") : new Result(new JsonObject { ["postId"] = posted }.ToJsonString()));
        }

        /// <summary>
        /// Both logging calls have empty bodies here, while the real SDK sends these events to
        /// Facebook's analytics.
        /// </summary>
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
                // This completes without a dialog or a login check.
                UnityEngine.Debug.Log("Facebook: app invite " + appLinkUrl);
                callback(new Result(new JsonObject { ["didComplete"] = true }.ToJsonString()));
            }
        }
    }
}
