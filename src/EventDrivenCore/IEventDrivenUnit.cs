/*
 * Units that react to a pushed trigger, such as a product starting or finishing.
 */
namespace EventDrivenCore
{
    public interface IEventDrivenUnit
    {
        void Push(PushTriggers pushType);
    }
}
