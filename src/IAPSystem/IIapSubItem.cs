/*
 * Gives the sub sid of an item.
 */
namespace IAPSystem
{
    public interface IIapSubItem
    {
        string GetSubSid();
    }
}
