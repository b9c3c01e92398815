/*
 * Drives a first-person melee weapon, whose Weapon config is loaded using the integer parsed from
 * this GameObject's name. Enabling it hides the sniper scope, starts the player's equip coroutine
 * and clears aim input. Each frame it eases the camera FOV and, while the player updates,
 * refreshes the crosshair and run animation, then either counts the cooldown or waits for fire
 * input. A swing sets one of two animator triggers and sends a chat packet; HitEnemy raycasts from
 * the camera and sends a melee packet whether or not it hits.
 */
using System;
using UnityEngine;
using UnityEngine.VFX;

public class MeleeController : MonoBehaviour
{
    private readonly int SWING   = Animator.StringToHash("Swing");
    private readonly int SWING2  = Animator.StringToHash("Swing2");

    private float aimVelocity;

    private Weapon weapon;
    private Animator anim;
    private ParticleSystem swordSwingPS;
    private Camera playerCamera;
    private LayerMask whatCanBeHitBySword; 

    private bool currentlySwinging;
    private float timer;
    /// <summary>
    /// Starts false, so the first swing after load waits a full SWING_COOLDOWN.
    /// </summary>
    private bool canSwing;

    // Start is called before the first frame update
    private void Awake()
    {
        //fetch equipment file
        weapon = OnDemandLoader.Load<Weapon>("config/" + Int32.Parse(gameObject.name));

        //fetch references from the weapon prefab
        anim = GetComponent<Animator>();
        // The null-conditional leaves swordSwingPS null when the trail path is absent;
        // PlaySwingSound checks for that.
        swordSwingPS = transform.Find("SM_Wep_Sword_01/Vfx_SwordTrails/Trails")?.GetComponent<ParticleSystem>();
        
        GameObject fpsHolder = Player.Instance.transform.Find("FirstPersonCamera_Holder").gameObject;
        playerCamera = fpsHolder.GetComponentInChildren<Camera>();
        whatCanBeHitBySword = LayerMask.GetMask("Enemy");

    }

    private void OnEnable()
    {
        CrosshairManager.Instance.SetSniperCrosshairAlpha(0.0f);
        StartCoroutine(Player.Instance.EquipWeaponCoroutine(weapon));
        Player.Instance.GetInputHandler().AimKeyPressed = false;
        Player.Instance.GetInputHandler().ToggleAiming = false;
    }

    // Update is called once per frame
    void Update()
    {
        // Eases toward normalFOV with a 0.1 s smoothing time; aimVelocity carries the SmoothDamp
        // state between frames.
        if (playerCamera.fieldOfView != weapon.normalFOV)
        {
            // FOV
            playerCamera.fieldOfView = Mathf.SmoothDamp(playerCamera.fieldOfView, weapon.normalFOV, ref aimVelocity, 0.1f);
        }

        if (Player.Instance.updatePlayer == true)
        {
            // All sizes and speeds are 0, so moving or idle lerps with t = 0 and keeps the current
            // size, while firing snaps it to 0; sprites and line colours still follow reticletype.
            CrosshairManager.Instance.SetDynamicCrossHair(0, 0, 0, 0, Player.Instance, weapon.reticletype);

            RunState();

            if (canSwing == false)
            {
                timer += Time.deltaTime;
                // E.g. a 0.5 s cooldown at 60 fps re-enables swinging after about 30 frames;
                // resetting triggers drops any swing trigger the animator never consumed.
                if (timer >= weapon.SWING_COOLDOWN)
                {
                    canSwing = true;
                    timer = 0;
                    ResetTriggers();
                }
            }
            else
            {
                SwingState();
            }
        }
    }    

    private void SwingState()
    {
        if (Player.Instance.GetInputHandler().FireKeyPressed == true)
        {
            // Consumes the press so one key press yields one swing.
            Player.Instance.GetInputHandler().FireKeyPressed = false;
            canSwing = false;
           
            // Integer Range excludes the maximum, so this returns 0 or 1, an even pick between the
            // two swings.
            switch (UnityEngine.Random.Range(0, 2))
            {
                case 0:
                    anim.SetTrigger(SWING);
                    break;
                case 1:
                    anim.SetTrigger(SWING2);
                    break;
            }
            PacketManager.sendChatMessage("/meleeSwing");
        }
    }

    private void RunState()
    {
        if(Player.Instance.CanPlayRunningEvents() == true)
        {
            anim.SetBool("Run", true);
        }
        else
        {
            anim.SetBool("Run", false);
        }
    }

    private void HitEnemy()
    {
        RaycastHit hit;

        int netID = -1;
        int hitFlag = -1;

        // Hits only colliders on the Enemy layer within weapon.raycastLength along the camera's
        // view direction.
        bool regMeleeHit = Physics.Raycast(playerCamera.transform.position, playerCamera.transform.forward, out hit, weapon.raycastLength, whatCanBeHitBySword);
        
        if (regMeleeHit == true && hit.transform.root.TryGetComponent<NPC>(out NPC npc))
        {
            PlayHitVFX();

            hitFlag = Player.Instance.GetHitFlag(hit.transform.tag);

            // The distance input runs from the player's position to the hit object's root, not to
            // the hit point.
            float finalDamage = Player.Instance.CalculateWeaponDamage(Player.Instance.transform.position, hit.transform.root.position, weapon.maxDamage, weapon.effectiveRange, hitFlag);
            netID = npc.GetID();

            Player.Instance.ApplyDamage(hit, netID, finalDamage, hitFlag);
        }

        // Sent on every call; netID and hitFlag stay -1 when nothing was hit.
        PacketManager.sendMeleeAttack(hitFlag, netID);
    }

    /// <summary>
    /// Plays a random sword hit sound
    /// </summary>
    private void PlayHitVFX()
    {
        float pitch = UnityEngine.Random.Range(0.85f, 1.25f);
        int rng = UnityEngine.Random.Range(0, 3);

        if (rng == 0)
            AudioManager.Instance.playSound("Hit_Enemy", pitch);
        else if (rng == 1)
            AudioManager.Instance.playSound("Hit_Enemy2", pitch);
        else if (rng == 2)
            AudioManager.Instance.playSound("Hit_Enemy3", pitch);
    }

    private void PlaySwingSound()
    {
        // The clip name comes from the item definition keyed by the same integer parsed from the
        // name in Awake.
        string clipName = ItemDef.GetInstance().getFireSound(Int32.Parse(gameObject.name));
        AudioManager.Instance.playSound(clipName, 1.0f);

        if (swordSwingPS != null)
            swordSwingPS.Play();
    }

    private void ResetTriggers()
    {
        anim.ResetTrigger(SWING);
        anim.ResetTrigger(SWING2);
    }
}
