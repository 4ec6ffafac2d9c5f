/*
 * Touch phase; it is None, which is zero, until a touch starts or ends.
 */
using UnityEngine;

public enum TouchState
{
    None,
    TouchStart,
    TouchEnd
}
