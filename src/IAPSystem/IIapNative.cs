/*
 * Contract for a native store: initialize, then buy or consume by IAP type.
 */
using IAPSystem.IapTypes;

namespace IAPSystem
{
    public interface IIapNative
    {
        void Init();

        void Buy(IapType type);

        void Consume(IapType type);
    }
}
