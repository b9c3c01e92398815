/*
 * Asset holding recoil ranges for kickback and twist, plus recovery time and push values.
 */
using System;
using UnityEngine;

[CreateAssetMenu(fileName = "GunRecoilConfig", menuName = "GunRecoilConfig")]
public class GunRecoilConfig : ScriptableObject
{
    public Range zKickback;
    public Range xTwist;
    public Range yTwist;
    public float recoveryTime;
    public float Push;
}
