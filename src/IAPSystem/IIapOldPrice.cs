/*
 * Gives the IAP type that carries an item's old price.
 */
using IAPSystem.IapTypes;

namespace IAPSystem
{
    public interface IIapOldPrice
    {
        IapType GetOldPriceType();
    }
}
