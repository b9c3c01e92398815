/*
 * Keeps fixed local positions for the right and left arm transforms per gun type. When
 * updateGunOffsets is set, Update applies the pair for equippedGunType once and clears the flag.
 * Awake fills the table before any Update can read it.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerArms_IK : MonoBehaviour
{
    /// <summary>
    /// Each array holds the right-arm offset at index 0 and the left-arm offset at index 1.
    /// </summary>
    private readonly Dictionary<GunType, Vector3[]> armOffsetDict = new Dictionary<GunType, Vector3[]>();

    public FastIKFabrics rightHandIK;
    public FastIKFabrics leftHandIK;
    public Transform rightArmTransform;
    public Transform leftArmTransform;
    public GunType equippedGunType;


    [SerializeField]
    private bool updateGunOffsets;

    private void Awake()
    {
        InitArmOffsets();
    }
    private void InitArmOffsets()
    {
        #region OffsetValueInit

        Vector3 RifleRightArmOffset = new Vector3(0.065f, 0.021f, -0.786f);
        Vector3 RifleLeftArmOffset = new Vector3(-0.023f, -0.134f, -0.396f);
        Vector3 PistolRightArmOffset = new Vector3(0.223f, -0.108f, -0.7f);
        Vector3 PistolLeftArmOffset = new Vector3(0.507f, 0.09f, -1.109f);
        Vector3 SniperRightArmOffset = new Vector3(0.128f, -0.066f, -0.799f);
        Vector3 SniperLeftArmOffset = new Vector3(0.053f, -0.06f, -0.5581f);
        Vector3 MusketRightArmOffset = new Vector3(0.065f, -0.247f, -0.791f);
        Vector3 MusketLeftArmOffset = new Vector3(-0.025f, -0.223f, -0.489f);
        Vector3 ShotgunRightArmOffset = new Vector3(0.066f, 0.02f, -0.757f);
        Vector3 ShotgunLeftArmOffset = new Vector3(-0.024f, -0.133f, -0.454f);

        #endregion

        // Dictionary.Add throws on a repeated key, so this setup must run only once per instance,
        // as Awake ensures.
        armOffsetDict.Add(GunType.Rifle, new Vector3[]{RifleRightArmOffset, RifleLeftArmOffset});
        armOffsetDict.Add(GunType.Pistol, new Vector3[] { PistolRightArmOffset, PistolLeftArmOffset });
        armOffsetDict.Add(GunType.Sniper, new Vector3[] { SniperRightArmOffset, SniperLeftArmOffset });
        armOffsetDict.Add(GunType.MusketRifle, new Vector3[] { MusketRightArmOffset, MusketLeftArmOffset });
        armOffsetDict.Add(GunType.Shotgun, new Vector3[] { ShotgunRightArmOffset, ShotgunLeftArmOffset });
    }

    public void UpdateArmOffsets()
    {
        // A gun type absent from the table throws KeyNotFoundException here, and only five types
        // are added.
        rightArmTransform.localPosition = armOffsetDict[equippedGunType][0];
        leftArmTransform.localPosition = armOffsetDict[equippedGunType][1];
    }

    void Update()
    {
        if (updateGunOffsets)
        { 
            // The flag is a serialized field, so ticking it in the Inspector reapplies the offsets
            // on the next frame.
            UpdateArmOffsets();
            updateGunOffsets = false;
        }
    }





}
