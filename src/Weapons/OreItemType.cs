/*
 * Iron is set to 0, so the members that follow run Copper 1 through Gradient 6.
 */
using System;
using UnityEngine;

namespace Weapons
{
    [System.Serializable]
    public enum OreItemType
    {
        DEFULT,
        Iron = 0,
        Copper,
        Silver,
        Gold,
        Red,
        Blue,
        Gradient
    }
}
