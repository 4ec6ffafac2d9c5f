using System.Collections.Generic;
using CustomLogger;
using IAP.IAPSystem.IAPBridge.NetworkBridge;
using IAP.IAPSystem.IAPManager;
using UnityEngine;

namespace IAPSystem
{
    public class IapManager
    {
        private const string IapEventListenerName = "IapEventListener";

        private static readonly IapManager instance = new IapManager();

        private readonly IapManagerData _data;
        private IIapController _iapController;

        private IapManager()
        {
            _data = new IapManagerData {PlayProductList = new List<IapProductStoreItem>()};
            
            AddListener();
            InitControllers();
            IapNativeBuyer.Instance.Init();
            IapNativeBuyer.Instance.ReadyToBuyConsume += ReadyToBuyConsume;
            IapWorldLoader.StockLoadFinish += ReadAllIaps;
        }

        private static void AddListener()
        {
            var gameObject = new GameObject {name = IapEventListenerName};
            gameObject.AddComponent<IapEventListener>();
        }

        private void InitControllers()
        {
            _iapController = new IapController();
        }

        private void ReadAllIaps()
        {
            IapWorldLoader.StockLoadFinish -= ReadAllIaps;
            _iapController.TrySendRequestFromStartGame();
        }

        private void ReadyToBuyConsume()
        {
            DebugLogger.Log(this, "ReadyToBuyConsume");
            _data.ReadyToBuy = true;
        }

        public static IapManager Instance
        {
            get { return instance; }
        }

        private void BuyIap(IapTypes.IapType type)
        {
            if (_data.ReadyToBuy == false)
            {
                DebugLogger.Log(this, "_data is not ReadyToBuy");
                NetworkBridge.SendInitError("IAP Click Error");

                IapNativeBuyer.Instance.TryFullyInit();
                return;
            }

#if UNITY_ANDROID
            BuyAndroid(type);
#else
            BuyEditor(type);
#endif
        }

        private void BuyAndroid(IapTypes.IapType type)
        {
            IapNativeBuyer.Instance.Buy(type);
            _data.CurIapItem.CurType = type;

            IapEventListener.PurchaseComplete += PurchaseComplete;
            IapEventListener.PurchaseFailed += PurchaseFailed;
        }

        private void BuyEditor(IapTypes.IapType type)
        {
            var curItem = _data.CurIapItem;
            _iapController.BuyEditor(curItem);
        }

        private static IapItem TryAddBonusLvl(IapItem iapItem, IIapItem iitem)
        {
            var bonusItem = IapExtensions.GetBonusItem(iitem);

            if (bonusItem == null)
            {
                return iapItem;
            }

            if (bonusItem.IsBonusLvlNow())
            {
                iapItem.Bonus = new BonusLvlData {SidPath = bonusItem.GetSidPath()};
            }

            return iapItem;
        }

        private void PurchaseFailed(string s)
        {
            IapNativeBuyer.Consume(_data.CurIapItem.CurType.IapName);
            PurchaseFinished(false);
        }

        private void PurchaseComplete(IapOrderItem iapOrderItem)
        {
            var curItem = _data.CurIapItem;
            PurchaseFinished(true);

            _iapController.OnBuyComplete(iapOrderItem, curItem);
        }

        private void PurchaseFinished(bool successfully)
        {
            IapEventListener.PurchaseComplete = null;
            IapEventListener.PurchaseFailed = null;
        }

        public List<IapProductStoreItem> GetIapProducts()
        {
            return _data.PlayProductList;
        }

        public void BuyIapWithReward(IIapItem iitem)
        {
            IapRewardViewBridge.OnAfterClickBuyBtn();
            var iapItem = IapExtensions.CreateIapItem(iitem);

            iapItem = TryAddBonusLvl(iapItem, iitem);

            _data.CurIapItem = iapItem;
            BuyIap(iapItem.CurType);
        }

        public void Init()
        {
        }
    }
}
