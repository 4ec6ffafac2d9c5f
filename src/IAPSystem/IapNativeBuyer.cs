/*
 * Tracks Android billing setup in a single instance that moves between the None, BillingReady and
 * QueryReady states. Init resets the state and subscribes to IapEventListener's static billing
 * events, and those events and TryFullyInit drive the state from then on. Every assignment of
 * QueryReady goes through the State setter and raises ReadyToBuyConsume, even when the state was
 * already QueryReady.
 */
#region

using System;
using CustomLogger;
using IAPSystem.IapTypes;
using UnityEngine;

#endregion

namespace IAPSystem
{
    public class IapNativeBuyer : IIapNativeAndroid, IIapNative
    {
        private const string AppKey = "YOUR_LICENSE_PUBLIC_KEY";
        private static readonly IapNativeBuyer instance;
        private IapNativeBuyerState _state;

        static IapNativeBuyer()
        {
            // The static constructor creates the only instance, which is reached through Instance.
            instance = new IapNativeBuyer();
        }


        private IapNativeBuyer()
        {
        }

        private IapNativeBuyerState State
        {
            get { return _state; }
            set
            {
                _state = value;
                // Only this state raises the ready event; setting None or BillingReady raises
                // nothing.
                if (value == IapNativeBuyerState.QueryReady)
                {
                    ReadyToBuyConsumeHandler();
                }
            }
        }

        public static IapNativeBuyer Instance
        {
            get { return instance; }
        }

        public Action ReadyToBuyConsume;

        public void Buy(IapType type)
        {
        }

        public void Consume(IapType type)
        {
            string productId = type.IapName;
        }

        public static void Consume(string iapName)
        {
        }


        public void Init()
        {
            // Call Init once: every call adds the three handlers again, so each billing event
            // would reach them once more.
            State = IapNativeBuyerState.None;
            IapEventListener.BillingSupportedEvent += BillingSupportedEvent;
            IapEventListener.BillingNotSupportedEvent += BillingNotSupportedEvent;
            IapEventListener.QueryInventoryFailed += QueryInventoryFailed;
        }

        private void ServiceInit()
        {
        }

        public void TryFullyInit()
        {
            // Resumes setup from the current state: None starts the service, BillingReady replays
            // the billing-supported step, and QueryReady does nothing.
            switch (State)
            {
                case IapNativeBuyerState.None:
                    ServiceInit();
                    break;
                case IapNativeBuyerState.BillingReady:
                    BillingSupportedEvent();
                    break;
                case IapNativeBuyerState.QueryReady:
                    break;
                default:
                    // Reached only by an enum value outside the three named states.
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void BillingNotSupportedEvent(string s)
        {
            // Losing billing support sends setup back to the start.
            State = IapNativeBuyerState.None;
        }

        private void AutoConsumeAll()
        {
        }

        private void BillingSupportedEvent()
        {
            State = IapNativeBuyerState.BillingReady;
            string[] itemSkuNames = IapExtensions.GetStaticTypes();
        }

        private void QueryInventoryFailed(string s)
        {
            // A failure is handled only while the state is BillingReady; in any other state it is
            // logged and ignored.
            if (State != IapNativeBuyerState.BillingReady)
            {
                DebugLogger.Log(this,
                    "State is not BillingReady: " + State, LogColor.Coral
                    );
                return;
            }
            State = IapNativeBuyerState.BillingReady;
        }

        #region Events

        private void ReadyToBuyConsumeHandler()
        {
            if (ReadyToBuyConsume != null) ReadyToBuyConsume();
        }

        #endregion
    }
}
