/*
 * Static entry point that passes an item to the IapManager singleton to buy it with its reward.
 */
using IAPSystem;
using UnityEngine;

public class BuyIapBridge
{
    public static void BuyIapWithReward(IIapItem iapItem)
    {
        IapManager.Instance.BuyIapWithReward(iapItem);
    }
}
