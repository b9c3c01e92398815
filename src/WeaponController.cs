/*
 * Drives a first-person weapon model at run time. Awake loads the Weapon config whose number is
 * the GameObject's name and finds optional sniper parts and effect children, and each enable
 * starts the player's equip coroutine. Fire plays muzzle flash, shell ejection, pivot kickback,
 * camera shake and a timed camera recoil coroutine, and FixedUpdate then smooths the kickback
 * pivot back to rest. Update sets the crosshair, aim animation, field of view and delayed sniper
 * scope overlay, plus the run flag and the shared asset's spread. Animation events call the mining
 * raycast and the attack effect methods.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.VFX;
using Util;

/// <summary>
/// Attach to weapons, handles procedural animations and weapon effects
/// </summary>
[RequireComponent(typeof(Animator))]
public class WeaponController : MonoBehaviour
{
    /// <summary>
    /// Reused by the mining raycast, so only up to five hits are kept per swing. RaycastNonAlloc
    /// does not sort hits by distance.
    /// </summary>
    private readonly RaycastHit[] _results = new RaycastHit[5];

    private Animator anim;
    private Weapon weapon;
    private Camera playerCamera;
    /// <summary>
    /// Used only to store two floats, not as a rotation: [0] is the yaw recoil and [1] the pitch
    /// bound, taken from Weapon.cameraRecoil.
    /// </summary>
    private Quaternion cameraRecoilRotation;
    private GameObject sniperModel;
    private GameObject leftArm;
    private GameObject rightArm;
    private VisualEffect muzzleFlash;
    private ParticleSystem bulletEjection;
    private readonly Color PURPLE = new Color(0.6f, 0.2f, 0.8f, 1.0f);

    /// <summary>
    /// SmoothDamp velocity for the field of view, shared by the aim and un-aim transitions so that
    /// switching between them does not jump.
    /// </summary>
    private float aimVelocity;

    private static readonly int Swing = Animator.StringToHash("Swing");
    private static readonly int Aim = Animator.StringToHash("Aim");

    /// <summary>
    /// Parsed from the GameObject name, the same number used to load the config, and passed to the
    /// crosshair manager.
    /// </summary>
    private int weaponID;


    /// <summary>
    /// Set only for sniper weapons that have a PlayTileStart child, and null otherwise.
    /// </summary>
    internal GameObject playTile;
    /// <summary>
    /// FixedUpdate moves this every physics step without a null check, so it has to be assigned.
    /// </summary>
    [SerializeField] private Transform kickbackPivot;

    /// <summary>
    /// SmoothDamp velocities for the kickback pivot. ApplyKickback seeds them and FixedUpdate
    /// consumes them.
    /// </summary>
    private Vector3 positionVelocity;
    private Vector3 rotationVelocity;
    private CrossbowAnimation crossbow;

    public bool hasAttackEffect;
    public ParticleSystem visualEffectObject;
    public bool hasKikBack = true;

    private void Awake()
    {
        // The object name must be a plain integer, e.g. "13" loads "config/13"; any other name
        // makes int.Parse throw.
        weapon = OnDemandLoader.Load<Weapon>("config/" + int.Parse(gameObject.name));

        //Automatically link weaponid
        weaponID = int.Parse(gameObject.name);

        // Caches the authored spread before BulletSpreadStates starts overwriting the live fields
        // every frame.
        weapon.cachedHorizontalSpread = weapon.horizontalSpread;
        weapon.cachedVerticleSpread = weapon.verticleSpread;

        if (weapon.isSniper)
        {
            // Sniper prefabs need the scope model as child 0 and arm models at these exact paths.
            // Find returns null on a missing path, and .gameObject then throws.
            sniperModel = transform.GetChild(0).gameObject;
            leftArm = transform.Find("PlayerArms/left/LeftArmModel").gameObject;
            rightArm = transform.Find("PlayerArms/right/RightArmModel").gameObject;

            var playTileStart = transform.Find("PlayTileStart");
            if (playTileStart)
            {
                playTile = playTileStart.gameObject;
            }
        }

        cameraRecoilRotation = new Quaternion(weapon.cameraRecoil[0], weapon.cameraRecoil[1], 0, 0);
        // Player.Instance must already exist when this weapon wakes.
        playerCamera = Player.Instance.transform.Find("FirstPersonCamera_Holder").GetComponentInChildren<Camera>();
        anim = GetComponent<Animator>();

        Transform muzzleFlashTransform = transform.Find("MuzzleFlash/VFX_MuzzleFlash");
        if (muzzleFlashTransform != null)
        {
            muzzleFlash = muzzleFlashTransform.GetComponent<VisualEffect>();
            if (Player.Instance.PlayerEntity.IsFuturisticWeapon())
            {
                // Tints the muzzle flash purple when the player entity reports a futuristic
                // weapon.
                muzzleFlash.SetVector4("Colour", PURPLE);
            }
        }
        
        Transform bulletEjectionTransform = transform.Find("BulletShell_PS");
        if (bulletEjectionTransform != null)
        {
            bulletEjection = bulletEjectionTransform.GetComponent<ParticleSystem>();
        }
    }

    private void OnEnable()
    {
        // Looked up again on every enable; null when the weapon has no CrossbowAnimation, which
        // Fire checks.
        crossbow = GetComponentInChildren<CrossbowAnimation>();
        // Hides any sniper overlay left over from the previous weapon each time this one is
        // equipped.
        CrosshairManager.Instance.SetSniperCrosshairAlpha(0);
        StartCoroutine(Player.Instance.EquipWeaponCoroutine(weapon, anim, this));
    }

    /// <summary>
    /// Using within animation , server events 
    /// </summary>
    internal void PlayAttackLocalEffect()
    {
        // visualEffectObject must be assigned in the inspector for these animation-event calls.
        visualEffectObject.gameObject.SetActive(true);
        visualEffectObject.Play();
    }

    /// <summary>
    /// Using within animation , server events
    ///
    /// </summary>
    internal void UnPlayAttackLocalEffect()
    {
        visualEffectObject.Stop();
    }


    /// <summary>
    /// Example: a zKickback sample of 0.05 moves the pivot 0.05 back along local z, and the twists
    /// tilt it. The position velocity is then set to -Push along z and the rotation velocity
    /// zeroed, so FixedUpdate's smoothing restarts from this kick.
    /// </summary>
    private void ApplyKickback(GunRecoilConfig recoilParams)
    {
        //Kick Back
        kickbackPivot.localPosition -= new Vector3(0.0f, 0.0f, recoilParams.zKickback.Sample());
        kickbackPivot.Rotate(recoilParams.xTwist.Sample(), recoilParams.yTwist.Sample(), 0.0f);

        //Push back 
        positionVelocity = new Vector3(0.0f, 0.0f, -recoilParams.Push);
        rotationVelocity = Vector3.zero;
    }

    /// <summary>
    /// isAimed picks between the aimed and hip-fire recoil configs. Kickback can be turned off per
    /// object with hasKikBack.
    /// </summary>
    public void Fire(bool isAimed)
    {
        EmitMuzzleFlash();
        LerpCamera();
        EjectBullet();
        if (hasKikBack)
        {
            ApplyKickback(isAimed ? weapon.aimedRecoil : weapon.hipFireRecoil);
        }

        ShakeCamera();

        if (crossbow != null)
        {
            crossbow.FireBow();
        }
        
    }

    public void Mining()
    {
        // OnMinerWeaponMineCall, called from the swing animation, clears this flag again after its
        // raycast.
        anim.SetBool(Swing, true);
        Debugger.Logger($"{weapon.name} mine swing", ContextDebug.Session, Process.Action);
    }

    private void EmitMuzzleFlash()
    {
        // A scoped sniper has its model hidden, so the flash is skipped. EjectBullet applies the
        // same rule to shells.
        if (!weapon.isSniper || !Player.Instance.IsAiming)
        {
            if (muzzleFlash != null)
            {
                muzzleFlash.Play();
            }
        }
    }

    private void LerpCamera()
    {
        // Flame melee attacks get no camera recoil.
        if (weapon.isMeleeFlameAttack)
            return;
        StartCoroutine(LerpCameraRecoil());
    }
    
    private void EjectBullet()
    {
            if (bulletEjection != null)
            {
                if (!weapon.isSniper || !Player.Instance.IsAiming)
                {
                    bulletEjection.Play();
                }
            }
    }
    
    private void ShakeCamera()
    {
        // Skips the shake call when both magnitude and roughness are zero.
        if (weapon.Magnitude != 0 || weapon.Roughness != 0)
        {
            EZCameraShake.CameraShaker.Instance.ShakeOnce(weapon.Magnitude, weapon.Roughness, weapon.fadeInTime,
                weapon.fadeOutTime);
        }
    }
    private void FixedUpdate()
    {
        // The recovery time of the current aim mode becomes the SmoothDamp time, so kickback
        // settles at a different speed when aiming.
        var restoreTime = Player.Instance.IsAiming
            ? weapon.aimedRecoil.recoveryTime
            : weapon.hipFireRecoil.recoveryTime;

        //position restore back original back kick
        kickbackPivot.localPosition =
            Vector3.SmoothDamp(kickbackPivot.localPosition, Vector3.zero, ref positionVelocity, restoreTime);
        //spread
        kickbackPivot.localEulerAngles = Vector3Utility.SmoothDampAngle(kickbackPivot.localEulerAngles, Vector3.zero,
            ref rotationVelocity, restoreTime);
    }

    private void Update()
    {
        if (Player.Instance.updatePlayer)
        {
            if (playerCamera.gameObject.activeSelf)
            {
                CrosshairManager.Instance.SetDynamicCrossHair(65, 150, 10, 15, Player.Instance, weapon.reticletype,
                    weaponID);
                // While the reload time has not passed since the last reload, aiming is forced off
                // in the animator and any sniper scope is dropped, even if the player holds aim.
                if (Time.time - Player.Instance.lastReload < Player.Instance.reloadTime)
                {
                    if (weapon.isSniper)
                    {
                        DisableSniperCrosshair();
                    }

                    anim.SetBool(Aim, false);
                }
                else
                {
                    anim.SetBool(Aim, Player.Instance.IsAiming);
                }
            }
            else
            {
                // With the player camera inactive, no reticle is shown.
                CrosshairManager.Instance.SetDynamicCrossHair(65, 150, 10, 15, Player.Instance,
                    WeaponCrosshairType.No_Reticle, weaponID);
            }
        

        // Runs only while updatePlayer is true, and applies the field of view and scope state
        // every frame.
        if (Player.Instance.IsAiming)
        {
            AimWeapon();
        }
        else
        {
            UnAimTheWeapon();
        }
        }

        // These two run every frame even when updatePlayer is false.
        RunState();
        BulletSpreadStates();
    }

    /// <summary>
    /// Checks in order and takes the first match. Moving doubles the spread, even while aiming. Hip
    /// fire after shooting halves it, and aiming sets it to zero; neither applies to shotguns.
    /// Otherwise the spread stays at base. Example with a cached spread of 4: moving gives 8,
    /// firing from the hip gives 2, aiming gives 0, and an aiming shotgun keeps 4.
    /// </summary>
    private void BulletSpreadStates()
    {
        if (Player.Instance.IsMoving)
        {
            weapon.horizontalSpread = weapon.cachedHorizontalSpread * 2.0f;
            weapon.verticleSpread = weapon.cachedVerticleSpread * 2.0f;
        }
        else if (!Player.Instance.IsAiming && Player.Instance.hasFiredWeapon && !weapon.isShotgun)
        {
            weapon.horizontalSpread = weapon.cachedHorizontalSpread / 2.0f;
            weapon.verticleSpread = weapon.cachedVerticleSpread / 2.0f;
        }
        else if (Player.Instance.IsAiming && !weapon.isShotgun)
        {
            weapon.horizontalSpread = 0.0f;
            weapon.verticleSpread = 0.0f;
        }
        else
        {
            weapon.horizontalSpread = weapon.cachedHorizontalSpread;
            weapon.verticleSpread = weapon.cachedVerticleSpread;
        }
    }

    /// <summary>
    /// Check if weapon should be in Run State
    /// </summary>
    private void RunState()
    {
        // Uses the parameter name string rather than a cached hash like Swing and Aim.
        anim.SetBool("Run", Player.Instance.CanPlayRunningEvents());
    }

    /// <summary>
    /// All call things from Animation,
    /// add on event call to Mine weapon animation.
    /// </summary>
    public void OnMinerWeaponMineCall()
    {
        // Plays one random sound from the effect that matches the effector's type. It returns null
        // and plays nothing when there is no effector.
        string CallToTryPlaySound(MineEffectorTypingObject effector)
        {
            if (effector == null)
                return null;
            var sound = Effect.ChooseRandom(
                effector.TryGetEffectByName(effector.type).listOfSounds);
            AudioManager.Instance.playSound(sound, 1f);
            return sound;
        }

        // Spawns the hit effect at the ray hit when the struck object has a
        // MineEffectorTypingObject, and otherwise logs and returns null.
        MineEffectorTypingObject CallToTryPlayEffector(RaycastHit raycastHit)
        {
            var effector = raycastHit.collider.gameObject.GetComponent<MineEffectorTypingObject>();
            if (effector)
            {
                effector.CreateEffectByRayHit(
                    raycastHit);
                return effector;
            }

            Debugger.Logger("EffectTyping is not on the object of collision",
                ContextDebug.Session, Process.Info);
            return null;
        }

        bool rockFound = false;
        Camera cam = Player.Instance.GetPlayerFirstPersonCamera();
        // Casts from the screen centre, so mining reaches only what the crosshair points at within
        // 2.1 units.
        Vector3 point = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
        Ray ray = cam.ScreenPointToRay(point);
        var raycastDistance = 2.1f;
        var numberOfResults = Physics.RaycastNonAlloc(ray, _results, raycastDistance);

        if (numberOfResults > 0)
        {
            // Handles only the first Mining-tagged hit in buffer order. It sends the effector's
            // typeAxe as an int, or 0 without an effector, then stops looping.
            for (int x = 0; x < numberOfResults; x++)
            {
                RaycastHit result = _results[x];
                if (result.collider.CompareTag("Mining"))
                {
                    Debugger.Logger("Mine successfully rock founded", ContextDebug.Session, Process.Update);
                    var effector = CallToTryPlayEffector(result);
                    if (effector)
                    {
                        PacketManager.sendMineRock((int) effector.typeAxe);
                    }
                    else
                    {
                        PacketManager.sendMineRock(0);
                    }

                    CallToTryPlaySound(effector);
                    rockFound = true;
                }

                if (rockFound)
                {
                    break;
                }
            }
        }

        if (!rockFound)
        {
            Debugger.Logger("Mine failed any rock not found", ContextDebug.Session, Process.Info);
        }

        // Cleared whether or not a rock was hit, so the swing ends on every call.
        anim.SetBool(Swing, false);
    }

    public void playAnimation(float speedMultiplier, string name)
    {
        // Requests are ignored while layer 0 is in the Reload state.
        if (anim.GetCurrentAnimatorStateInfo(0).IsName("Reload"))
        {
            return;
        }

        if (name.Contains("Reload"))
        {
            // The speed is multiplied, not set, so repeated reload calls compound it. Two calls
            // with 1.5 give 2.25 until a non-reload call or SetAnimatorSpeedToDefault resets it to
            // 1.
            anim.speed *= speedMultiplier;
        }
        else
        {
            anim.speed = 1f;
        }

        anim.Play(name);
    }

    public void SetAnimatorSpeedToDefault()
    {
        anim.speed = 1f;
    }

    private void AimWeapon()
    {
        // Example: a zoomSpeed of 20 gives a smoothing time of 0.5 seconds toward scopedFOV.
        playerCamera.fieldOfView = Mathf.SmoothDamp(playerCamera.fieldOfView, weapon.scopedFOV, ref aimVelocity,
            weapon.zoomSpeed * .025f);

        // isScoped ensures the delayed scope-in coroutine starts once per aim.
        if (weapon.isSniper && Player.Instance.IsAiming && !isScoped)
        {
            isScoped = true;
            // Cancels any pending delayed scope-in before starting a new one, so only one can be
            // running.
            if (enableSniperCrosshairRoutine != null)
            {
                StopCoroutine(enableSniperCrosshairRoutine);
                enableSniperCrosshairRoutine = null;
            }

            enableSniperCrosshairRoutine = StartCoroutine(EnableSniperCrosshair());
        }
    }

    private void UnAimTheWeapon()
    {
        playerCamera.fieldOfView =
            Mathf.SmoothDamp(playerCamera.fieldOfView, weapon.normalFOV, ref aimVelocity, weapon.zoomSpeed * .025f);

        // Runs every frame while not aiming, clearing the scope flag and restoring the model and
        // arms.
        if (weapon.isSniper)
        {
            isScoped = false;
            DisableSniperCrosshair();
        }
    }

    private bool isScoped = false;
    private Coroutine enableSniperCrosshairRoutine;

    /// <summary>
    /// After crosshairChangeTime seconds, it hides the scope model and arms and shows the overlay.
    /// DisableSniperCrosshair stops it if aiming ends or a reload starts before the delay is over.
    /// </summary>
    private IEnumerator EnableSniperCrosshair()
    {
        yield return new WaitForSeconds(weapon.crosshairChangeTime);
        sniperModel.SetActive(false);
        leftArm.SetActive(false);
        rightArm.SetActive(false);
        CrosshairManager.Instance.SetSniperCrosshair(weapon.reticletype);
        CrosshairManager.Instance.SetSniperCrosshairAlpha(1);
        enableSniperCrosshairRoutine = null;
    }

    private void DisableSniperCrosshair()
    {
        // Undoes EnableSniperCrosshair and cancels a pending scope-in, so the next aim starts a
        // new delay.
        if (weapon.isSniper)
        {
            CrosshairManager.Instance.SetSniperCrosshairAlpha(0);
            leftArm.SetActive(true);
            rightArm.SetActive(true);
            sniperModel.SetActive(true);
            isScoped = false;
            if (enableSniperCrosshairRoutine != null)
            {
                StopCoroutine(enableSniperCrosshairRoutine);
                enableSniperCrosshairRoutine = null;
            }
        }
    }

    // Super sensitive recoil
    private IEnumerator LerpCameraRecoil()
    {
        float startTime = Time.time;
        float endTime = startTime + weapon.recoilDuration;

        float yawRecoil = cameraRecoilRotation[0];
        // The pitch is drawn once per shot between cameraRecoil.y and its absolute value. For y =
        // -2 the range is -2 to 2; for y = 3 it is always 3.
        float randomPitch = UnityEngine.Random.Range(cameraRecoilRotation[1], Mathf.Abs(cameraRecoilRotation[1]));

        // Yaw and pitch both scale by deltaTime*65 for recoilDuration, so the total does not
        // depend on frame rate.
        while (Time.time < endTime)
        {
            // Example: a yaw of 0.1 over a recoilDuration of 0.2 seconds adds up to about 0.1 × 65
            // × 0.2 = 1.3.
            Player.Instance.ApplyRecoil(yawRecoil * Time.deltaTime * 65f, randomPitch * Time.deltaTime * 65f);
            yield return null;
        }
    }
}
