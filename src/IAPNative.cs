/*
 * Connects the game to Unity IAP. Initialize registers each product id from GetStaticTypes as a
 * consumable, and the store callbacks keep the controller and raise IapEventListener events.
 * TryBuy records the current order, with bonus data when a bonus level is active, subscribes its
 * own handlers and starts the purchase. ProcessPurchase sends statistics and raises
 * PurchaseComplete, whose handler removes both handlers and grants the reward for
 * CurrentOrderData; a failure removes them too and logs the reason.
 */
using System.Collections.Generic;
using CustomLogger;
using IAP.IAPSystem.IAPBridge;
using IAP.IAPSystem.IAPManager;
using IAPSystem;
using UnityEngine.Purchasing;

public class IAPNative : IStoreListener
{
    private static readonly IAPNative instance = new IAPNative();

    private IStoreController _controller;

    public static IAPNative Instance
    {
        get { return instance; }
    }

    public OrderData CurrentOrderData { get; private set; }

    public void Initialize()
    {
        // Returns at once after OnInitialized has stored a controller.
        if (_controller != null)
        {
            return;
        }

        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        foreach (var productId in IapExtensions.GetStaticTypes())
        {
            builder.AddProduct(productId, ProductType.Consumable);
        }
        UnityPurchasing.Initialize(this, builder);
    }

    public string GetProductLocalizedPriceString(string productId)
    {
        if (_controller == null)
        {
            // Null until the store has initialized, and also when the store knows no product with
            // this id.
            return null;
        }

        var product = _controller.products.WithID(productId);
        return product == null ? null : product.metadata.localizedPriceString;
    }

    public void TryBuy(string productId, IIapItem item)
    {
        var iapItem = IapExtensions.CreateIapItem(item);
        var bonusItem = IapExtensions.GetBonusItem(item);
        if (bonusItem != null && bonusItem.IsBonusLvlNow())
        {
            iapItem.Bonus = new BonusLvlData {SidPath = bonusItem.GetSidPath()};
        }

        // The order is recorded before the store check, so it is replaced even when no purchase
        // starts.
        CurrentOrderData = new OrderData(iapItem);
        IapRewardViewBridge.OnAfterClickBuyBtn();

        if (_controller == null)
        {
            DebugLogger.Log(this, "Store is not initialized");
            return;
        }

        // The handlers are added for each purchase and removed in PurchaseFinished on either
        // outcome.
        IapEventListener.PurchaseComplete += PurchaseComplete;
        IapEventListener.PurchaseFailed += PurchaseFailed;
        _controller.InitiatePurchase(productId);
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        _controller = controller;
        if (IapEventListener.BillingSupportedEvent != null) IapEventListener.BillingSupportedEvent();
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        if (IapEventListener.BillingNotSupportedEvent != null) IapEventListener.BillingNotSupportedEvent(error.ToString());
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        var product = e.purchasedProduct;
        // Statistics are sent with the order recorded by the latest TryBuy.
        StatisticsCollector.instance.SendOrderStatistics(e, CurrentOrderData, true);
        if (IapEventListener.PurchaseComplete != null)
        {
            IapEventListener.PurchaseComplete(new IapOrderItem(new Dictionary<string, object>
            {
                {"orderId", product.transactionID},
                {"productId", product.definition.id},
                {"purchaseToken", product.receipt}
            }));
        }
        // Complete tells Unity IAP that the purchase has been processed, so the store does not
        // deliver it again.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        if (IapEventListener.PurchaseFailed != null) IapEventListener.PurchaseFailed(reason.ToString());
    }

    private void PurchaseComplete(IapOrderItem orderItem)
    {
        PurchaseFinished();
        // The reward comes from the order recorded by TryBuy, not from the receipt.
        RewardController.GiveReward(CurrentOrderData, orderItem.ProductId);
    }

    private void PurchaseFailed(string reason)
    {
        PurchaseFinished();
        DebugLogger.Log(this, "Purchase failed: " + reason);
    }

    private void PurchaseFinished()
    {
        IapEventListener.PurchaseComplete -= PurchaseComplete;
        IapEventListener.PurchaseFailed -= PurchaseFailed;
    }
}
