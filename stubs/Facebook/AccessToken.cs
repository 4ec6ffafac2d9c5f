// Stand-in for the Facebook SDK's AccessToken and request enums: with nobody logged in there is no current token.
using System.Collections.Generic;

namespace Facebook.Unity
{
    public class AccessToken
    {
        public static AccessToken CurrentAccessToken => null;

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
