/*
 * Contract for granting rewards from a server answer, listing the consume data built and handling
 * editor buys.
 */
using System.Collections.Generic;
using IAP.IAPSystem.IAPBridge.NetworkBridge;
using IAPSystem;

namespace IAP.IAPSystem.IAPManager
{
    public interface IRewardController
    {
        void GetReward(string s);

        IEnumerable<ConsumeData> GetRewardList();

        void GetRewardFromEditor(IapItem item);
    }
}
