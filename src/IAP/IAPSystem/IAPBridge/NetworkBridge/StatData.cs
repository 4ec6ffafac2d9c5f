/*
 * Copies the statistics fields of an OrderData into PascalCase fields for a consume request entry.
 * These are position, sub-position, type, cost, currency and bonus flag; id and marketId are not
 * carried over.
 */
namespace IAP.IAPSystem.IAPBridge.NetworkBridge
{
    public class StatData
    {
        public string Pos;
        public string SubPos;
        public string Type;
        public double Cost;
        public string Currency;
        public int Bonus;

        public StatData(OrderData orderData)
        {
            Pos = orderData.pos;
            SubPos = orderData.subpos;
            Type = orderData.type;
            Cost = orderData.cost;
            Currency = orderData.currency;
            Bonus = orderData.bonus;
        }
    }
}
