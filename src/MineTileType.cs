/*
 * Kinds of mine tile; Empty comes first, so zero means an empty tile.
 */
using UnityEngine;

public enum MineTileType
{
    Empty,
    Ground,
    StrongGround,
    Treasure,
    Wall,
    GoldTreasure,
    GoldTreasure1,
    GoldTreasure2,
    SilverTreasure,
    Fog,
    TopNothing,
    SideNothing
}
