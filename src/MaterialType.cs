/*
 * Material kinds; Regular and Additional both equal 0, so one value matches both names.
 */
using UnityEngine;

public enum MaterialType
{
    Regular = 0,
    Additional = 0,
    System = 3,
    Collection = 4,
    Story = 6
}
