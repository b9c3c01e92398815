/*
 * Serializable pairs that link a character skin to a weapon object and the local scale, position
 * and Euler rotation it takes for that skin.
 */
using System;
using UnityEngine;

[Serializable]
public class WeaponListDataContainer
{
    public PlayableCharacterSkin playableCharacterSkin;
    public WeaponDataClass weaponDataClass;
}

[Serializable]
public class WeaponDataClass
{
    public GameObject objectWeapon;
    public Vector3 scale = Vector3.zero;
    public Vector3 pos = Vector3.zero;
    public Vector3 rot = Vector3.zero;
}
