/*
 * Something with a start step and a finish step, matching the two triggers in PushTriggers.
 */
namespace EventDrivenCore
{
    public interface IProduct
    {
        void StartProduct();
        void FinishProduct();
    }
}
