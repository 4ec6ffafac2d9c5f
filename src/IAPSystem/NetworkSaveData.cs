/*
 * Persists the list of check-order requests not yet completed, through BaseDataObject file storage
 * under the "NetworkSaveData" path. The list may be null after reading, so Init and GetDataList
 * create it on demand. Init also registers the object with the scene's data controller. Entries
 * are found and removed by the web request id assigned when they were last sent.
 */
using System.Collections.Generic;
using System.Linq;
using Core;
using Core.DataManagement;
using CustomLogger;
using IAP.IAPSystem.IAPBridge.NetworkBridge;
using Newtonsoft.Json;

namespace IAPSystem
{
    public class NetworkSaveData : BaseDataObject
    {
        /// <summary>
        /// JsonProperty lets Newtonsoft serialize this private field.
        /// </summary>
        [JsonProperty]
        private List<NetworkBuyRequestDic> _dataForSendBuyToLocalServer;

        private void CheckForNull()
        {
            if (_dataForSendBuyToLocalServer == null)
            {
                _dataForSendBuyToLocalServer = new List<NetworkBuyRequestDic>();
            }
        }

        public void Init()
        {
            CheckForNull();
            Core.SceneConfigurator.StartSceneMonoFile.DataContr.Register(this);
        }

        /// <summary>
        /// Does not create the list, so Init or GetDataList must have run first.
        /// </summary>
        public void AddData(NetworkBuyRequestDic data)
        {
            _dataForSendBuyToLocalServer.Add(data);
            DebugLogger.Log(this, "AddData: " + _dataForSendBuyToLocalServer.Count);
        }

        /// <summary>
        /// Returns the first entry with a matching WebRequestId, or null if none.
        /// </summary>
        private NetworkBuyRequestDic FindNetworkDic(int id)
        {
            return _dataForSendBuyToLocalServer.Select(networkDic => new
            {
                networkDic,
                networkDicId = networkDic.WebRequestId
            })
            .Where(a => a.networkDicId == id)
            .Select(a => a.networkDic)
            .FirstOrDefault();
        }

        /// <summary>
        /// Removes only one entry per call, even if several share the id; an unknown id does
        /// nothing.
        /// </summary>
        public void RemoveData(int id)
        {
            var findedDic = FindNetworkDic(id);

            if (findedDic == null)
            {
                return;
            }

            _dataForSendBuyToLocalServer.Remove(findedDic);
            DebugLogger.Log(this, "RemoveData: " + _dataForSendBuyToLocalServer.Count);
        }

        /// <summary>
        /// Returns the live list, not a copy, so setting WebRequestId on an entry changes the saved
        /// data.
        /// </summary>
        public List<NetworkBuyRequestDic> GetDataList()
        {
            CheckForNull();
            return _dataForSendBuyToLocalServer;
        }

        #region BaseDataObject

        protected override string DataPath
        {
            get { return "NetworkSaveData"; }
        }

        public override void Write()
        {
            WriteDataToFile(DataPath);
        }

        /// <summary>
        /// Returns a new instance read from file rather than filling this one.
        /// </summary>
        public override BaseDataObject Read()
        {
            return ReadDataFromFile<NetworkSaveData>(DataPath);
        }

        #endregion
    }
}
