/*
 * Seven item categories, numbered in order from CONSUMABLE 0 to MISC 6.
 */
using UnityEngine;

public enum ItemType
{
    CONSUMABLE,
    EXPLOSIVE,
    GUN,
    MELEE,
    COIN,
    TROPHY_ROOM_OBJECT,
    MISC,
}
