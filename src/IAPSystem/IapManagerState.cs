/*
 * State of the IAP manager; None is its only value.
 */
namespace IAPSystem
{
    public enum IapManagerState
    {
        None
    }
}
