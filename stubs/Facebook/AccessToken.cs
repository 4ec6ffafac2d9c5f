// Stand-in for the Facebook SDK's AccessToken and request enums: after a login the current token holds the account's id and the permissions granted so far; none after LogOut.
using System.Collections.Generic;

namespace Facebook.Unity
{
    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }

        internal AccessToken(string userId, IEnumerable<string> permissions)
        {
            UserId = userId;
            Permissions = permissions;
        }

        public string UserId { get; }

        public IEnumerable<string> Permissions { get; }
    }

    public enum HttpMethod
    {
        GET,
        POST
    }

    public enum OGActionType
    {
    }
}
