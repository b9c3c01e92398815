/*
 * A serializable reticle kind, numbered in order from Default_Reticle 0 to No_Reticle 4.
 */
using System;
using UnityEngine;

[Serializable]
public enum WeaponCrosshairType
{
    Default_Reticle,
    Shotun_Reticle,
    Automatic_Reticle,
    Sniper_Reticle,
    No_Reticle
}
