/*
 * Start and end times as plain ints, both zero until they are set.
 */
using UnityEngine;

public struct TimeFromServer
{
    public int startTime;
    public int endTime;
}
