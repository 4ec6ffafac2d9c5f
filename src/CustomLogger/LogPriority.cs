/*
 * Priority levels a logging call can pass; none is the default.
 */
namespace CustomLogger
{
    public enum LogPriority
    {
        none,
        low,
        High,
    }
}
