/*
 * Envelope whose serialized JSON nests the purchase data under a PurchaseData key in the
 * check-order request.
 */
namespace IAP.IAPSystem.IAPBridge.NetworkBridge
{
    public class RequestPurchaseData
    {
        public PurchaseData PurchaseData;

        public override string ToString()
        {
            return "PurchaseData: " + PurchaseData;
        }
    }
}
