/*
 * Contract for sending requests at game start, editor buys and completed buys.
 */
namespace IAPSystem
{
    public interface IIapController
    {
        void TrySendRequestFromStartGame();

        void BuyEditor(IapItem item);

        void OnBuyComplete(IapOrderItem orderItem, IapItem iapItem);
    }
}
