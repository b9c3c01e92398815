/*
 * Four weapon stat contexts, numbered in order from Base 0 to Exchange 3.
 */
using UnityEngine;

public enum OpenWeaponStatType
{
    Base,
    Forge,
    Inventory,
    Exchange,
}
