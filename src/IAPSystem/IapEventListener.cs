/*
 * Static events shared between billing callbacks and subscribers such as IapNativeBuyer, and Init
 * keeps the host object alive across scene loads. Static subscriptions last until they are
 * removed.
 */
using UnityEngine;

namespace IAPSystem
{
    public class IapEventListener : MonoBehaviour
    {
        public static System.Action BillingSupportedEvent;

        public static System.Action<string> BillingNotSupportedEvent;

        public static System.Action<string> QueryInventoryFailed;

        public static System.Action<IapOrderItem> PurchaseComplete;

        public static System.Action<string> PurchaseFailed;

        public void Init()
        {
            DontDestroyOnLoad(gameObject);
        }
    }
}
