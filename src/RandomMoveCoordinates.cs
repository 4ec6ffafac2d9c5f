/*
 * Axes a random move may use, from None up to all three.
 */
using UnityEngine;

public enum RandomMoveCoordinates
{
    None,
    XY,
    XZ,
    YZ,
    XYZ
}
