/*
 * Describes a purchasable item by its IAP type, path and sid.
 */
using IAPSystem.IapTypes;

namespace IAPSystem
{
    public interface IIapItem
    {
        IapType GetIapType();

        string GetPath();

        string GetSid();
    }
}
