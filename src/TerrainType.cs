/*
 * None is -1, so an unset field or default(TerrainType) is Ground.
 */
using UnityEngine;

public enum TerrainType
{
    None = -1,
    Ground,
    Water
}
