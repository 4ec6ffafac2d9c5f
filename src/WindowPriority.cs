/*
 * Window queue priorities 0 to 4; Count, at 5, equals the number of levels above it.
 */
using UnityEngine;

public enum WindowPriority
{
    EndOfQueue = 0,
    Low = 1,
    Normal = 2,
    High = 3,
    OverOtherWindows = 4,
    Count = 5,
}
