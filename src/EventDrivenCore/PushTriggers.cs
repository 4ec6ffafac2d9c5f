/*
 * Triggers pushed to event-driven units; None is the zero default.
 */
namespace EventDrivenCore
{
    public enum PushTriggers
    {
        None,
        StartProduct,
        FinishProduct
    }
}
