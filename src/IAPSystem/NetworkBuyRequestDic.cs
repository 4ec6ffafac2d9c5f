/*
 * One saved check-order request: its form fields plus the id of the web request that last sent it,
 * used to remove it on completion.
 */
using System.Collections.Generic;

namespace IAPSystem
{
    public class NetworkBuyRequestDic
    {
        public int WebRequestId;
        public Dictionary<string, string> RequestData;
    }
}
