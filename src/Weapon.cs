/*
 * Holds the data for one weapon item as a ScriptableObject asset made in the editor: identity,
 * camera shake, gun, recoil, aiming, rocket and melee values. NaughtyAttributes BoxGroup groups
 * the fields in the inspector, and ShowIf hides a field unless the named bool (isGun, Forgeable,
 * isSniper, IsMelee, isRocketLauncher) is true. WeaponController loads one of these assets per
 * weapon object. At run time it overwrites the live spread fields each frame from the
 * NonSerialized cached copies, so every user of the same asset sees those changed values.
 */
using System;
using NaughtyAttributes;
using UnityEngine;

[CreateAssetMenu(fileName = "Weapon", menuName = "WeaponData")]
public class Weapon : ScriptableObject
{
    public Texture2D assetIcon;
    /// <summary>
    /// The public string field name below hides the inherited UnityEngine.Object.name, so this
    /// property returns the asset's object name while the field name holds the item's display name.
    /// </summary>
    public String SOName => base.name;

    public enum WEAPON_TYPE
    {
        NONE,
        GUN,
        BOW,
        SWORD,
        PISTOL,
        MINER,
        GLOVE
    }

    public enum WEAPONLEVEL
    {
        /// <summary>
        /// Values are set explicitly from 0 to 7, so an int cast maps straight to a level in order.
        /// </summary>
        BASE = 0,
        ONE = 1,
        TWO = 2,
        THREE = 3,
        FOUR = 4,
        FIVE = 5,
        SIX = 6,
        SEVEN = 7
    }

    /// <summary>
    /// Item ids that code compares by value. The grenade launcher is taken as 13, the weapon the
    /// tutorial's grenade step checks for (Tutorial.GrenadeCheck).
    /// </summary>
    public enum WeaponID
    {
        GrenadeLauncher = 13
    }
    
    [BoxGroup("Animation Stance")]
    public RuntimeAnimatorController playerAnimatorStance;
    
    [BoxGroup("Camera Shake Attributes")]
    public float Magnitude = 1f;

    [BoxGroup("Camera Shake Attributes")] public float Roughness = 5f;
    [BoxGroup("Camera Shake Attributes")] public float fadeInTime = .1f;
    [BoxGroup("Camera Shake Attributes")] public float fadeOutTime = .2f;

    [BoxGroup("Item Details")] public string name;
    [BoxGroup("Item Details")] public string description;
    [BoxGroup("Item Details")] public WEAPON_TYPE weaponType;
    [BoxGroup("Item Details")] public WeaponAmmoType weaponAmmoType;
    /// <summary>
    /// Defaults to 1, meaning one item per stack unless the asset says otherwise.
    /// </summary>
    [BoxGroup("Item Details")] public int maxStack = 1;
    [BoxGroup("Item Details")] public ItemType ItemType;
    
    [BoxGroup("Generic")] public int WearSlot;
    [BoxGroup("Generic")] public float equipDuration = 1f;
    [BoxGroup("Generic")] public bool isThrowable = false;
    [BoxGroup("Generic")] public int maxDamage;
    
    [BoxGroup("Forgeable")] public bool Forgeable = true;

    [BoxGroup("Forgeable")] [ShowIf("Forgeable")]
    public WEAPONLEVEL WeaponLevel;

    [BoxGroup("Forgeable")] [ShowIf("Forgeable")] public int baseID = -1;
    [BoxGroup("Forgeable")] [ShowIf("Forgeable")] public Weapon[] WeaponLevels;

    [BoxGroup("Gun Stats")] public bool isGun;
    [BoxGroup("Gun Stats")] [ShowIf("isGun")] public GunRecoilConfig aimedRecoil;
    [BoxGroup("Gun Stats")] [ShowIf("isGun")] public GunRecoilConfig hipFireRecoil;
    [BoxGroup("Gun Stats")] [ShowIf("isGun")] public string projectile;
    [BoxGroup("Gun Stats")] [ShowIf("isGun")] public int ammoClipAmount;
    [BoxGroup("Gun Stats")] [ShowIf("isGun")] public int bulletsPerTap = 1;
    [BoxGroup("Gun Stats")] [ShowIf("isGun")] public int effectiveRange;
    [BoxGroup("Gun Stats")] [ShowIf("isGun")] public float reloadTime;
    [BoxGroup("Gun Stats")] [ShowIf("isGun")] public float shootCooldown;
    [BoxGroup("Gun Stats")] [ShowIf("isGun")] public float timeBetweenShots;
    [BoxGroup("Gun Stats")] [ShowIf("isGun")] public WeaponCrosshairType reticletype;
    
    [BoxGroup("Gun Types")] [ShowIf("isGun")] public bool isAutomatic;
    [BoxGroup("Gun Types")] [ShowIf("isGun")] public bool isBurstFire;
    [BoxGroup("Gun Types")] [ShowIf("isGun")] public bool isRocketLauncher;
    [BoxGroup("Gun Types")] [ShowIf("isGun")] public bool isShotgun;
    [BoxGroup("Gun Types")] [ShowIf("isGun")] public bool isSniper;
    [BoxGroup("Gun Types")] [ShowIf("isGun")] public bool isMeleeFlameAttack;
    /// <summary>
    /// WeaponController waits this many seconds after a sniper starts aiming before it hides the
    /// model and shows the scope overlay.
    /// </summary>
    [BoxGroup("Gun Types")] [ShowIf("isSniper")] public float crosshairChangeTime;

    [BoxGroup("Sounds")] [ShowIf("isGun")] public string fireSound;
    [BoxGroup("Sounds")] [ShowIf("isGun")] public string emptySound;
    [BoxGroup("Sounds")] [ShowIf("isGun")] public string reloadSound;

    /// <summary>
    /// The inspector shows this only when IsMelee is set.
    /// </summary>
    [Header("Swing cooldown ALWAYS larger than swing animation time.")] [BoxGroup("Melee Stats")] [ShowIf("IsMelee")]
    public float SWING_COOLDOWN = 1f;


    [BoxGroup("Recoil Stats")] [ShowIf("isGun")]
    public float verticleSpread;

    [BoxGroup("Recoil Stats")] [ShowIf("isGun")]
    public float horizontalSpread;

    /// <summary>
    /// WeaponController.Awake copies the authored spread here, and its per-frame spread logic
    /// always derives the live verticleSpread and horizontalSpread from these copies. NonSerialized
    /// keeps them out of the asset.
    /// </summary>
    [NonSerialized] [BoxGroup("Recoil Stats")] [ShowIf("isGun")]
    public float cachedVerticleSpread;

    [NonSerialized] [BoxGroup("Recoil Stats")] [ShowIf("isGun")]
    public float cachedHorizontalSpread;

    /// <summary>
    /// WeaponController packs x as the yaw recoil and y as the lower bound of a random pitch range,
    /// drawn between y and its absolute value.
    /// </summary>
    [BoxGroup("Recoil Stats")] [ShowIf("isGun")]
    public Vector2 cameraRecoil;

    /// <summary>
    /// Seconds during which the camera recoil coroutine keeps applying recoil after each shot.
    /// </summary>
    [BoxGroup("Recoil Stats")] [ShowIf("isGun")]
    public float recoilDuration;

    /// <summary>
    /// WeaponController multiplies this by 0.025 to get the SmoothDamp time for field of view
    /// changes, so the default of 20 gives about 0.5 seconds.
    /// </summary>
    [BoxGroup("Aiming Stats")] [ShowIf("isGun")]
    public float zoomSpeed = 20.0f;

    /// <summary>
    /// The un-aim target field of view. It is not serialized, so it stays at 60 unless code sets
    /// it.
    /// </summary>
    [NonSerialized] public float normalFOV = 60f;

    [BoxGroup("Aiming Stats")] [ShowIf("isGun")]
    public float scopedFOV;

    /// <summary>
    /// Shown only for rocket launchers; defaults to 750.
    /// </summary>
    [BoxGroup("Rocket Launcher Stats")] [ShowIf("isRocketLauncher")]
    public float explosionRadius = 750f;

    [BoxGroup("Melee Stats")]
    public bool IsMelee;

    [BoxGroup("Melee Stats")] [ShowIf("IsMelee")]
    public float raycastLength;

    [BoxGroup("Melee Stats")] [ShowIf("IsMelee")]
    public int meleeHitFlag;
}
