/*
 * Five gun kinds numbered in order, from Rifle 0 to Shotgun 4.
 */
using UnityEngine;

public enum GunType
{
    Rifle,
    MusketRifle,
    Pistol,
    Sniper,
    Shotgun
}
