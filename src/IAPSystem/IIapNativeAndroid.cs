/*
 * Contract with a single method for full store initialization.
 */
namespace IAPSystem
{
    public interface IIapNativeAndroid
    {
        void TryFullyInit();
    }
}
