/*
 * Tile axis: X is 0, Y is 1, and NULL, at 2, marks neither.
 */
using UnityEngine;

public enum TileDirection
{
   X = 0,
   Y = 1,
   NULL = 2
}
