/*
 * World kinds; TREASURE_WORLD is set to 4, leaving 3 unnamed and moving the rest to 5 through 8.
 */
using UnityEngine;

public enum WorldState
{
    NONE,
    MAIN_WORLD,
    FRIEND_WORLD,
    TREASURE_WORLD = 4,
    ABANDONED_TOWN,
    WINTERFELL,
    WEATHER,
    TUTORIAL
}
