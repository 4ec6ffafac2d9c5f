/*
 * Native buyer states: none, billing ready and query ready.
 */
namespace IAPSystem
{
    public enum IapNativeBuyerState
    {
        None,
        BillingReady,
        QueryReady
    }
}
