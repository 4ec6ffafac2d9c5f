/*
 * Tells whether a bonus level is active now and gives its sid path.
 */
namespace IAPSystem
{
    public interface IIapBonus
    {
        bool IsBonusLvlNow();

        string GetSidPath();
    }
}
