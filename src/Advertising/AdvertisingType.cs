/*
 * Advertising kinds; BIGSALE is zero, so it is the default, not NULL.
 */
namespace Advertising
{
    public enum AdvertisingType
    {
        BIGSALE,
        NULL
    }
}
