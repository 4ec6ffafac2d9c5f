/*
 * Window look: normal style, which is the zero default, or pink.
 */
using UnityEngine;

public enum WindowStyle
{
    NormalStyle,
    PinkStyle,
}
