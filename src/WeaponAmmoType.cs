/*
 * A serializable ammo kind, numbered in order from Bullet 0 to None 3.
 */
using System;
using UnityEngine;

[Serializable]
public enum WeaponAmmoType
{
    Bullet,
    Flame,
    Rocket,
    None,
}
