/*
 * Stores pending buy requests through NetworkSaveData, which it loads once when constructed and
 * initializes before use.
 */
using System.Collections.Generic;

namespace IAP.IAPSystem.IAPBridge.NetworkBridge
{
    public class IapSaveController : IIapSaveController
    {
        private readonly global::IAPSystem.NetworkSaveData _saveData;

        public IapSaveController()
        {
            _saveData = new global::IAPSystem.NetworkSaveData();
            // Read is called on a fresh instance to load what was saved; a null result is replaced
            // by an empty instance on the next line, so Init always runs on a real object.
            _saveData = (global::IAPSystem.NetworkSaveData)_saveData.Read();
            _saveData = _saveData ?? new global::IAPSystem.NetworkSaveData();
            _saveData.Init();
        }

        public void AddSaveData(Dictionary<string, string> requestData)
        {
            global::IAPSystem.NetworkBuyRequestDic netBuyRequestDic = new global::IAPSystem.NetworkBuyRequestDic
            {
                // Each request dictionary is wrapped as one entry of the save data.
                RequestData = requestData
            };
            _saveData.AddData(netBuyRequestDic);
        }


        public List<global::IAPSystem.NetworkBuyRequestDic> GetDataList()
        {
            return _saveData.GetDataList();
        }


        public void Remove(int id)
        {
            // Removes the entry with the given id from the save data.
            _saveData.RemoveData(id);
        }
    }
}
