/*
 * Maps a server type label and sid to a slash-separated data path; for example, "Promo" with sid
 * "x" gives "actions/x/items". Coins and Reals share the storage path. Unknown labels, and
 * bigsales without a sub-sid, log and return an empty string.
 */
using CustomLogger;
using Debug = UnityEngine.Debug;

namespace IAPSystem
{
    public class IapFactory
    {
        /// <summary>
        /// The labels match those produced by OrderData.GetTypeOfIap.
        /// </summary>
        public static string GetPath(string actionType, string sid, string subsSid = "")
        {
            switch (actionType)
            {
                case "Coins":
                case "Reals":
                    return GetRealsPath(sid);
                case "Promo":
                    return GetActionSalePath(sid);
                case "Bigsales":
                    return GetBigSalePath(sid, subsSid);
                default:
                    DebugLogger.Log(null, "Incorrect actionType");
                    return string.Empty;
            }
        }

        private static string GetRealsPath(string sid)
        {
            return "storage/" + sid + "/price";
        }

        /// <summary>
        /// Needs both ids: sid "a" and subsSid "b" give "bigsale/a/items/b/items".
        /// </summary>
        private static string GetBigSalePath(string sid, string subsSid = "")
        {
            if (subsSid == string.Empty)
            {
                DebugLogger.Log(null, "Empty subSid for bigsale");
                return string.Empty;
            }

            return "bigsale/" + sid + "/items/" + subsSid + "/items";
        }

        private static string GetActionSalePath(string sid)
        {
            return "actions/" + sid + "/items";
        }

        /// <summary>
        /// Bigsales have no case here, so they fall to the default empty result.
        /// </summary>
        public static string GetSidPath(string actionType, string sid)
        {
            switch (actionType)
            {
                case "Coins":
                case "Reals":
                    return GetRealsSidPath(sid);
                case "Promo":
                    return GetActionSaleSidPath(sid);
                default:
                    DebugLogger.Log(null, "Incorrect actionType");
                    return string.Empty;
            }
        }

        private static string GetRealsSidPath(string sid)
        {
            return "storage/" + sid;
        }

        private static string GetActionSaleSidPath(string sid)
        {
            return "actions/" + sid;
        }
    }
}
