/*
 * Wraps consume entries in a list so they serialize as one request body; one constructor builds a
 * single entry from order and purchase data, the other copies a given sequence.
 */
using System.Collections.Generic;
using System.Linq;

namespace IAP.IAPSystem.IAPBridge.NetworkBridge
{
    public class ConsumeDataRequestData
    {
        public List<ConsumeData> ConsumeData;

        public ConsumeDataRequestData(OrderData orderData, PurchaseData data)
        {
            ConsumeData = new List<ConsumeData>();
            var consumeData = new ConsumeData(orderData, data);
            ConsumeData.Add(consumeData);
        }

        public ConsumeDataRequestData(IEnumerable<ConsumeData> orderDataList)
        {
            ConsumeData = orderDataList.ToList();
        }
    }
}
