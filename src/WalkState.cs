/*
 * Walk outcome: walking, not walking, no path found, or NULL.
 */
using UnityEngine;

public enum WalkState
{
    ISWALK,
    NOTWALK,
    NOTFINDPATH,
    NULL
}
