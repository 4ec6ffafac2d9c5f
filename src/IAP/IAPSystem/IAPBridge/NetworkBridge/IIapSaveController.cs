/*
 * Contract for saving purchase request data, listing the saved requests and removing one by id.
 */
using System.Collections.Generic;

namespace IAP.IAPSystem.IAPBridge.NetworkBridge
{
    public interface IIapSaveController
    {
        void AddSaveData(Dictionary<string, string> requestData);

        List<global::IAPSystem.NetworkBuyRequestDic> GetDataList();

        void Remove(int id);
    }
}
