/*
 * Colour names, plus a few style entries, that a logging call can pass to DebugLogger.
 */
namespace CustomLogger
{
    public enum LogColor
    {
        /// <summary>
        /// debug is the default colour of each DebugLogger method.
        /// </summary>
        debug,
        red, red0, red1, red2, red3, red4, red5, red6, Red, Crimson,
        green, lime, teal, blue, Blue, lightBlue1, cyan, Cyan, DarkCyan,
        purple, magenta, Magenta, violet, BlueViolet,
        Coral, Orange, DarkOrange, Chocolate, brown, Gray,
        COLOR_06, COLOR_10, COLOR_17, COLOR_18, COLOR_21,
        bold, space, Deny,
    }
}
