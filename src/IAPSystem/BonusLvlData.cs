/*
 * Holds the sid path of the bonus level attached to an order.
 */
namespace IAPSystem
{
    public class BonusLvlData
    {
        public string SidPath { get; set; }
    }
}
