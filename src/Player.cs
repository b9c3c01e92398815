/*
 * Runs the locally controlled player. Each frame, Update calls Shoot, HandleMovement, HandleInput
 * and HandleUnderWaterSpeed in that order, but only while updatePlayer is set and hit points are
 * above zero; it then calls HandlePause regardless, so menus can still be closed while control is
 * suspended. FixedUpdate sends a position and animation packet at most every 0.1 s and lifts the
 * player back onto the terrain. Weapons pass through InitWeaponSystem, which indexes models by
 * numeric name, then SetWeapon, which shows a model pair, then EquipWeaponCoroutine, which enables
 * firing after the equip time. Shots are raycast locally and sent in one packet per ShootWeapon
 * call, while server data comes back through mainPlayerUpdate and ProcessEntityUpdate.
 */
using EZCameraShake;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;
using UnityEngine.VFX;
using Input = UnityEngine.Input;
using Random = UnityEngine.Random;


public class Player : MonoBehaviour
{

    /// <summary>
    /// Animator Hash Constants
    /// </summary>
    static readonly int animatorXAxis = Animator.StringToHash("xAxis");
    static readonly int animatorZAxis = Animator.StringToHash("zAxis");
    static readonly int animatorIsDead = Animator.StringToHash("Dead");
    static readonly int animatorVelocityMag = Animator.StringToHash("VelocityMagnitude");
    static readonly int animatorKnockback = Animator.StringToHash("Knockback");
    static readonly int animator3D_Shoot = Animator.StringToHash("3D_Shoot");
    static readonly int animator3D_Reload = Animator.StringToHash("3D_Reload");
    static readonly int animator3D_HeadHit = Animator.StringToHash("HeadHit");
    static readonly int animator3D_BodyHit = Animator.StringToHash("BodyHit");
    /// <summary>
    /// Shader property id for the hit effect's Rate value, which CreateHitEffects sets from the
    /// damage estimate.
    /// </summary>
    static readonly int visualEffect_Rate = Shader.PropertyToID("Rate");
    /// <summary>
    /// Distance in world units the player must cover on the ground between footstep sounds.
    /// </summary>
    readonly float maxFootstepDistance = 2.5f;
    public bool canRun = true;

    [System.NonSerialized] public bool isFirstPerson = true;
    public bool CanJump = true;
    public float runEnergy = 10f;
    public float speedMultiplier = 1f;
    bool canReload = true;
    public float audioVolume = 1f;

    public float reloadTime = 1f;
    public float reloadSpeedMultiplier = 1f;
    public float lastJumpTime;

    public bool InSoloInstance;

    private const string ESCAPE_MENU = "EscapeMenu";
    private const string INVENTORY = "Inventory";
    private const string TALL_GRASS = "Tall_Grass";


    private readonly List<GameObject> firstPersonWeaponList = new List<GameObject>();
    private readonly Dictionary<int, GameObject> firstPersonWeaponDictionary = new Dictionary<int, GameObject>();

    private List<GameObject> thirdPersonWeaponList = new List<GameObject>();
    private readonly Dictionary<int, GameObject> thirdPersonWeaponDictionary = new Dictionary<int, GameObject>();

    /// <summary>
    /// Time of the last knockback hit, written from outside; ApplyKnockback starts a push while
    /// Time.time is within 0.5 s of it. The start value of -100 keeps the first frames quiet,
    /// because at Time.time 0 the difference is 100, far above 0.5.
    /// </summary>
    public float knockbackTimer = -100;
    /// <summary>
    /// Heading of the knockback in degrees, turned into a direction by AngleToDirection inside
    /// ApplyKnockback.
    /// </summary>
    public float knockbackAngle = -1;
    float knockbackForce = 35f;
    const string FOOTSTEP = "footstep";
    const string HEAD = "Head";
    const string BULLSEYE = "Bullseye";
    const string BODY = "Body";
    const string ARM = "Arm";
    const string LEG = "Leg";
    const string FOOT = "Foot";

    const string SHIELD = "Shield";
    const string SPARKS = "HitEffect_Sparks";
    const string BLOOD = "vfx_Blood";

    public PlayerEntity PlayerEntity;

    /// <summary>
    /// Bitmask of the PlayerProjectile and BlockPlayer layers, built in Awake; shot raycasts use
    /// its complement, so colliders on these layers are never hit.
    /// </summary>
    int excludeLayers;

    [System.NonSerialized] public int score;


    /// <summary>
    /// Set in Awake to the instance that woke most recently.
    /// </summary>
    public static Player Instance
    {
        get;
        private set;
    }

    /// <summary>
    /// Looks up child objects by hierarchy path and caches components; if an object is missing at
    /// one of these paths, the chained call on it throws, so the prefab and scene layout have to
    /// match these names.
    /// </summary>
    private void Awake()
    {
        Instance = this;
        

        Transform playerCanvas = transform.Find("Canvas");
        playerNameTextMesh = playerCanvas.Find("CanvasContainer/Name").GetComponent<TextMeshProUGUI>();
        ChatBubble = playerCanvas.Find("CanvasContainer/ChatBubbleContainer/ChatBubble").GetComponent<ChatBubble>();
        GameObject healthBar = GameObject.Find("HealthBar");
        healthBar.gameObject.SetActive(true);
        playerHealthBar = healthBar.GetComponent<PlayerHealthBar>();
        gameObject.AddComponent<AudioSource>();
        PlayerEntity = GetComponent<PlayerEntity>();
        playerController = GetComponent<FirstPersonController>();
        cameraController = GetComponentInChildren<CameraController>();
        inputHandler = GetComponent<InputHandler>();
        grassShaderInteractor = GetComponent<ShaderInteractor>();
        AddCameraShakerComponent();
        Transform thirdPersonCameraTransform = transform.Find("ThirdPerson_Camera");
        thirdPersonCamera = thirdPersonCameraTransform.GetComponent<Camera>();
        thirdPersonCamera.gameObject.SetActive(false);
        excludeLayers = LayerMask.GetMask(new string[] { "PlayerProjectile" }) | LayerMask.GetMask(new string[] { "BlockPlayer" });
    }

    /// <summary>
    /// Adds the screen-shake component to the first-person camera holder, with default position
    /// influence 0.15 per axis and rotation influence 1.
    /// </summary>
    private void AddCameraShakerComponent()
    {
        GameObject cameraShakeMount = transform.Find("FirstPersonCamera_Holder").gameObject;
        CameraShaker cameraShaker = cameraShakeMount.AddComponent<CameraShaker>();
        cameraShaker.DefaultPosInfluence = new Vector3(.15f, .15f, .15f);
        cameraShaker.DefaultRotInfluence = new Vector3(1, 1, 1);
    }

    /// <summary>
    /// Runs after every Awake. Connects each grass renderer in the scene to the first-person
    /// camera, hides the player's own body, reads the rights value and the saved volume, and builds
    /// the weapon lookup tables.
    /// </summary>
    void Start()
    {
        audioManager = GameObject.Find("AudioManager");


        transform.localScale = new Vector3(1f, 1f, 1f);
        transform.position = new Vector3(55f, 10f, 63f);
       
        animator = GetComponent<Animator>();

        // Each grass renderer found gets the player camera and this player's interactor, and has
        // its shadows turned off.
        grassScript = FindObjectsOfType<GrassComputeScript>();
        for (int i = 0; i < grassScript.Length; i++)
        {
            grassScript[i].AssignCamera(cameraController.playerCam);
            grassScript[i].AssignInteractionAffector(grassShaderInteractor);

            if (grassScript[i].castShadow != ShadowCastingMode.Off)
            {
                grassScript[i].castShadow = ShadowCastingMode.Off;
            }
        }

        // In first person the body meshes only cast shadows; BeginDeathCamera reverses this for
        // the third-person view.
        OnlyCastPlayerShadows(true);
        IsAiming = false;
        CanAim = true;
        lastShotTime = Time.time;
        gameObject.layer = LayerMask.NameToLayer("Player");
        transform.position = new Vector3(0f, 0f, 0f);


        playerRights = Client.Instance.playerRights;

        // PlayerPrefs.GetFloat returns 0 when the key has never been saved, so without a saved
        // value audioVolume becomes 0 here, replacing the inspector value.
        audioVolume = PlayerPrefs.GetFloat("audioVolume");
        // Seeds the reload window: BreakShot refuses shots for reloadTime seconds after this
        // point.
        lastReload = Time.time;

        // Hides the overhead name canvas for the local player; ProcessEntityUpdate still writes
        // the name text into it.
        transform.Find("Canvas").gameObject.SetActive(false);
        InitWeaponSystem();
    }

    /// <summary>
    /// Affects each skinned mesh under the player whose name contains Character_, and moves all of
    /// them to uiLayer. With true they draw only their shadows, and updateWhenOffscreen keeps their
    /// bounds updating while the mesh itself is not drawn; with false they render normally for the
    /// death camera.
    /// </summary>
    public void OnlyCastPlayerShadows(bool disablePlayerRenderer, string uiLayer = "PlayerUI")
    {
        SkinnedMeshRenderer[] skinnedMeshes = GetComponentsInChildren<SkinnedMeshRenderer>();
        for (int i=0; i < skinnedMeshes.Length; i++)
        {
            if (skinnedMeshes[i].name.Contains("Character_"))
            {
                skinnedMeshes[i].gameObject.layer = LayerMask.NameToLayer(uiLayer);
                skinnedMeshes[i].shadowCastingMode = disablePlayerRenderer ? ShadowCastingMode.ShadowsOnly : ShadowCastingMode.On;
                skinnedMeshes[i].updateWhenOffscreen = disablePlayerRenderer;
            }
        }
    }


    /// <summary>
    /// Null while a weapon is being equipped; Shoot, HandleAiming and the reload code do nothing
    /// while it is null.
    /// </summary>
    private Weapon weaponData = null;
    public WeaponController CurrentWeapon = null;
    private Animator weaponAnim = null;

    [System.NonSerialized] public bool hasFiredWeapon = false;

    [System.NonSerialized] public bool shootButton;
    [System.NonSerialized] public bool RunButtonPressed = false;
    /// <summary>
    /// Counts the active reasons that block running: entering aim adds one, leaving aim or starting
    /// a reload removes one, and IsRunning requires zero.
    /// </summary>
    [System.NonSerialized] public byte RunInputLockCount = 0;
    [System.NonSerialized] public bool IsAiming = false;
    [System.NonSerialized] public bool CanAim = false;
    private bool canShoot = false;
    /// <summary>
    /// Set for the whole length of a burst coroutine, so holding the trigger cannot start a second
    /// burst on top of the first.
    /// </summary>
    private bool isShootingBurstWeapon = false;


    public ShaderInteractor grassShaderInteractor;
    public GrassComputeScript[] grassScript;
    private bool inTallGrass = false;

    private int spectatingPlayerId;
    private int id;
    private string playerName;

    private float lastShotTime;

    [System.NonSerialized] public int rocketAmmo;
    [System.NonSerialized] public int ammo;


    public Animator animator;

    internal InputHandler inputHandler;

    public FirstPersonController playerController;
    public CameraController cameraController;
    private float lastNetworkUpdate;

    public bool updatePlayer;
    private int playerRights;

    float distanceTravelled;

    private int _maxHitPoints;
    private int _hitPoints;
    public int damage;
    public Camera thirdPersonCamera;

    Vector3 oldPosition;
    public bool IsMoving;
    public bool isBeingKnockedBack;

    private Vector2 knockbackRef;

    float walkingSoundTimer = 0f;

    public float lastReload;

    /* UI Elements */
    private TextMeshProUGUI playerNameTextMesh;

    public GameObject interactableWorldObject;
    public GameObject interactableGroundItem;

    Vector2 knockbackVector;

    public float knockbackForceMultiplier;
    private GameObject audioManager;

    /* Health bar properties */
    private PlayerHealthBar playerHealthBar;

    public byte jumpTrigger;

    GameObject weaponSlot;
    GameObject cameraWeaponSlot;

    [System.NonSerialized] public GameObject currentWeapon;
    [System.NonSerialized] public GameObject current_3D_Weapon;

    public InputHandler GetInputHandler()
    {
        return inputHandler;
    }

    /// <summary>
    /// Builds id-to-model tables from child object names. Each name must parse as an integer, or
    /// int.Parse throws FormatException, and must be unique within its table, or Dictionary.Add
    /// throws. First-person models start hidden; third-person models come from the hand bone slot
    /// plus the PlayerEntity's extra slot list.
    /// </summary>
    private void InitWeaponSystem()
    {
        // Hand bone of the character rig; the third-person weapon models are its children.
        weaponSlot = transform.Find("Root/Hips/Spine_01/Spine_02/Spine_03/Clavicle_R/Shoulder_R/Elbow_R/Hand_R/Weapon").gameObject;
        cameraWeaponSlot = GameObject.Find("FirstPersonCamera_Holder/CameraController/Camera_Pivot/FirstPerson_Camera/WeaponCam/WeaponPositioner/WeaponSlot").gameObject;

        foreach (Transform firstPersonWeapon in cameraWeaponSlot.transform)
        {
            firstPersonWeapon.gameObject.SetActive(false);
            firstPersonWeaponList.Add(firstPersonWeapon.gameObject);
        }
        foreach (GameObject firstPersonWeapon in firstPersonWeaponList)
        {
            firstPersonWeaponDictionary.Add(int.Parse(firstPersonWeapon.name), firstPersonWeapon);
        }
        foreach (Transform thirdPersonWeapon in weaponSlot.transform)
        {
            thirdPersonWeaponList.Add(thirdPersonWeapon.gameObject);
        }

        foreach (Transform thirdPersonWeapon in PlayerEntity.listOfManualInitWeaponslot)
        {
            thirdPersonWeaponList.Add(thirdPersonWeapon.gameObject);
        }

        foreach (GameObject thirdPersonWeapon in thirdPersonWeaponList)
        {
            thirdPersonWeaponDictionary.Add(int.Parse(thirdPersonWeapon.name), thirdPersonWeapon);
        }
    }

    /// <summary>
    /// Clears weaponData and canShoot at once, so Shoot does nothing during the equip, then
    /// restores both after weapon.equipDuration seconds. The weapon animator, if one is passed, is
    /// disabled while the player's animator controller is swapped for the weapon stance, then
    /// enabled again. If this is called again before the wait ends, a second coroutine runs, and
    /// each one sets weaponData to its own weapon when it finishes.
    /// </summary>
    public IEnumerator EquipWeaponCoroutine(Weapon weapon, Animator weaponAnimator = null,WeaponController controller = null)
    {
        canShoot = false;

        bool isNull = weaponAnimator == null;

        weaponData = null;
        CurrentWeapon = controller;

        if (!isNull)
        {
            weaponAnim = weaponAnimator;
        }

        if (!isNull)
        {
            weaponAnim.enabled = false;
        }
        if (weapon.playerAnimatorStance != null)
        { 
            animator.runtimeAnimatorController = weapon.playerAnimatorStance;
        }

        if (!isNull)
        {
            weaponAnim.enabled = true;
        }


        yield return new WaitForSeconds(weapon.equipDuration);
        canShoot = true;
        weaponData = weapon;
        // All three ammo HUDs are hidden first, so an ammo type outside the three cases leaves
        // every HUD hidden.
        UIManager.Instance.ammoWeaponHud.enabled = false;
        UIManager.Instance.rocketWeaponHud.enabled = false;
        UIManager.Instance.flameWeaponHud.enabled = false;

        switch (weapon.weaponAmmoType)
        {
            case WeaponAmmoType.Bullet:
                UIManager.Instance.ammoWeaponHud.enabled = true;
                break;
            case WeaponAmmoType.Flame:
                UIManager.Instance.flameWeaponHud.enabled = true;
                break;
            case WeaponAmmoType.Rocket:
                UIManager.Instance.rocketWeaponHud.enabled = true;
                break;
        }
    }

    public Camera GetPlayerFirstPersonCamera()
    {
        return cameraController.playerCam;
    }

    public Vector3 GetPlayerFirstPersonCameraPosition()
    {
        return GetPlayerFirstPersonCamera().transform.position;
    }

    /// <summary>
    /// Called from FixedUpdate but sends at most one packet every 0.1 s. Aiming sets flag value 1
    /// and a pending jump sets value 2, so aiming while jumping sends 3. jumpTrigger is cleared
    /// only after a packet has carried it, so a jump set between packets is reported exactly once.
    /// </summary>
    private void UpdatePlayerForNetwork()
    {
        if (Time.time - lastNetworkUpdate > 0.1f)
        {
            byte inputValues = 0;

            if (IsAiming)
            {
                inputValues |= 1;
            }

            if (jumpTrigger == 1)
            {
                inputValues |= 2;
            }

            PacketManager.sendPlayerUpdatePacket(
                transform.position.x,
                transform.position.y,
                transform.position.z,
                transform.rotation.eulerAngles.y,
                cameraController.m_desiredPitch,
                animator.GetFloat(animatorXAxis),
                animator.GetFloat(animatorZAxis),
                animator.GetFloat(animatorVelocityMag),
                inputValues
            );

            lastNetworkUpdate = Time.time;
            if (jumpTrigger == 1)
            {
                jumpTrigger = 0;
            }

            // Flushes the queued packet data now, unless the socket reports it is closed.
            if (!GISocket.Instance.isClosed())
            {
                GISocket.Instance.pushOutStream();
            }
        }
    }

    /// <summary>
    /// Rewrites walk and run speed from the current height on every controlled frame, so any other
    /// change to WalkSpeed or RunSpeed is overwritten on the next Update.
    /// </summary>
    private void HandleUnderWaterSpeed()
    {
        // Speed scales with height: at y 12.2 or lower it is 5% of max, at 22 or higher it is
        // full. At y 17.1 heightFraction is 0.5 and the multiplier 0.525.
        float heightFraction = Mathf.InverseLerp(Client.MAX_WATER_DEPTH, Client.WATER_HEIGHT, transform.position.y);
        float waterEffectMultiplier = Mathf.Lerp(0.05f, 1f, heightFraction);
        playerController.WalkSpeed = waterEffectMultiplier * playerController.MaxWalkSpeed;
        playerController.RunSpeed = waterEffectMultiplier * playerController.MaxRunSpeed;

    }

    void Update()
    {

        // Cleared at the start of each frame; ShootWeapon sets it only when a shot actually fires.
        hasFiredWeapon = false;
        audioManager.transform.position = transform.position;
        audioManager.transform.rotation = transform.rotation;

        if (updatePlayer)
        {
            LockCursor(true);

            if (IsAlive())
            {
                Shoot();
                HandleMovement();
                HandleInput();
                HandleUnderWaterSpeed();
            }
        }
        else
        {
            // While control is off, the cursor is freed and the movement blend is zeroed so the
            // body stops its walk animation.
            LockCursor(false);

            animator.SetFloat(animatorXAxis, 0);
            animator.SetFloat(animatorZAxis, 0);
        }
        HandlePause();
    }

    /// <summary>
    /// Consumes the pause key once per press, and does nothing while UIManager's loginScreen is
    /// set. When the escape menu is closed, a press either opens it or closes the inventory; when
    /// it is open, a press hides it and may return control. In both cases the bank vault, forge and
    /// weapon exchange windows are then closed if they are showing.
    /// </summary>
    private void HandlePause()
    {
        if (!SettingsMenu.Instance.settingsIsActive && inputHandler.PauseKeyPressed)
        {
            inputHandler.PauseKeyPressed = false;

            if(!UIManager.Instance.loginScreen)
            {
                if (!UIManager.Instance.getInterface<GameObject>(ESCAPE_MENU).activeSelf)
                {
                    LockCursor(true);
                    HandleInventorySystems();
                }
                else
                {
                    HandleVictoryScreenCanvas();
                    UIManager.Instance.hideInterface(ESCAPE_MENU);
                    UIManager.Instance.ChatBox.UsingChatBox = false;
                }

                HandleBankVaultCanvas();
                HandleForgeCanvas();
                HandleWeaponExchangeCanvas();
            }
        }

    }

    /// <summary>
    /// Opens the escape menu, stops player control and disables chat input, but only when neither
    /// the bank vault nor the inventory is showing. If the inventory is showing, it is closed
    /// instead and control returns through UpdatePlayerOnMenuClose.
    /// </summary>
    private void HandleInventorySystems()
    {
        if (!UIManager.Instance.BankVaultCanvas.activeInHierarchy && !UIManager.Instance.Inventory.activeInHierarchy)
        {
            updatePlayer = false;
            UIManager.Instance.showInterface(ESCAPE_MENU);
            UIManager.Instance.ChatInputField.interactable = false;
        }
        else if (UIManager.Instance.Inventory.activeInHierarchy)
        {
            UIManager.Instance.hideInterface(UIManager.Instance.Inventory.name);
            UpdatePlayerOnMenuClose();
        }
    }

    /// <summary>
    /// Once no game lobby canvas or victory canvas is showing, the cursor is locked, and control
    /// returns if the player is alive.
    /// </summary>
    private void HandleVictoryScreenCanvas()
    {
        if (!UIManager.Instance.IsGameLobbyCanvasesActive() && !UIManager.Instance.VictoryCanvas.activeSelf)
        {
            LockCursor(true);
            if (IsAlive())
            {
                updatePlayer = true;
            }
        }
    }


    /// <summary>
    /// Closing the vault goes through ResetDefaultCanvasesOnVaultClose; when the vault is not open,
    /// an open inventory is hidden instead. The forge and weapon exchange handlers below follow the
    /// same pattern.
    /// </summary>
    private void HandleBankVaultCanvas()
    {
        if(UIManager.Instance.BankVaultCanvas.activeInHierarchy)
        {
            UIManager.Instance.ResetDefaultCanvasesOnVaultClose();
        }
        else if (UIManager.Instance.Inventory.activeInHierarchy)
        {
            UIManager.Instance.hideInterface(INVENTORY);
        }
    }

    private void HandleForgeCanvas()
    {
        if (UIManager.Instance.ForgeController.gameObject.activeInHierarchy)
        {
            UIManager.Instance.CloseForge();
        }
        else if (UIManager.Instance.Inventory.activeInHierarchy)
        {
            UIManager.Instance.hideInterface(INVENTORY);
        }
    }

    private void HandleWeaponExchangeCanvas()
    {
        if (UIManager.Instance.WeaponExchangeController.gameObject.activeInHierarchy)
        {
            UIManager.Instance.CloseWeaponExchange();
        }
        else if (UIManager.Instance.Inventory.activeInHierarchy)
        {
            UIManager.Instance.hideInterface(INVENTORY);
        }
    }


    /// <summary>
    /// Converts degrees to the unit vector (cos, sin): 0 gives (1, 0) and 90 gives (0, 1).
    /// </summary>
    Vector2 AngleToDirection(float angle)
    {
        return new Vector2(Mathf.Cos(angle * Mathf.Deg2Rad), Mathf.Sin(angle * Mathf.Deg2Rad));
    }

    /// <summary>
    /// With a gamepad in use, the cursor is locked and hidden whatever isLocked says; with mouse
    /// and keyboard, true locks and hides it and false frees and shows it.
    /// </summary>
    public void LockCursor(bool isLocked)
    {
        Cursor.lockState = (inputHandler.UsingGamePad ? true : isLocked) ? CursorLockMode.Locked : CursorLockMode.None;
        Cursor.visible = !inputHandler.UsingGamePad && !isLocked;
    }

    /// <summary>
    /// Adjusts the movement vector the caller passes by reference. Within 0.5 s of knockbackTimer
    /// it plays the knockback animation, adds 1 upward, starts a horizontal push, and sets
    /// knockbackTimer to 0 so the start runs once per hit. Later calls replace the caller's
    /// horizontal movement with the push and ease it toward zero by SmoothDamp with smooth time
    /// 0.25 s. Once the push length is 3.5 or less, it is cleared and isBeingKnockedBack ends.
    /// </summary>
    public void ApplyKnockback(ref Vector3 knockbackAddition)
    {

        if (Time.time - knockbackTimer < 0.5f)
        {

            isBeingKnockedBack = true;
            animator.Play(animatorKnockback);
            Vector2 knockback = AngleToDirection(knockbackAngle);
            // The angle acts as a heading, with sin going to world X and cos to world Z. With
            // force 35 and multiplier 1, angle 90 gives a push of (35, 0) in X and Z, and angle 0
            // gives (0, 35).
            float knockbackX = knockback.y * knockbackForce * knockbackForceMultiplier;
            float knockbackY = 1f;
            float knockbackZ = knockback.x * knockbackForce * knockbackForceMultiplier;
            knockbackAddition += Vector3.up * knockbackY;
            knockbackVector = new Vector2(knockbackX, knockbackZ);
            knockbackTimer = 0;
        }
        if (knockbackVector.magnitude > 3.5f)
        {

            knockbackAddition = new Vector3(knockbackVector.x, knockbackAddition.y, knockbackVector.y);

            knockbackVector = Vector2.SmoothDamp(knockbackVector, Vector2.zero, ref knockbackRef, 0.25f);
        }
        else
        {
            knockbackVector = Vector2.zero;
            isBeingKnockedBack = false;
        }

    }



    void FixedUpdate()
    {
        UpdatePlayerForNetwork();

        // If the player has sunk below the nearest terrain surface, it is lifted back onto it.
        terrainHeightFix();
        oldPosition = transform.position;
    }
    /// <summary>
    /// Every character controller contact updates CanJump: a surface tilted 50 degrees or less from
    /// flat allows jumping and a steeper one does not, and the latest contact decides.
    /// </summary>
    private void OnControllerColliderHit(ControllerColliderHit hit)
    {
        if (hit.collider != null)
        {
            float angle = Vector3.Angle(hit.normal, Vector3.up);
            CanJump = angle <= 50f;
        }
    }

    /// <summary>
    /// Hides every model in both slots. Unless itemId is -1, it then shows the first- and
    /// third-person models keyed by itemId; an id missing from either table throws
    /// KeyNotFoundException. The projectile origin is cleared first, then looked up as a child
    /// named projectileOrigin on the first-person model, and stays null if that child is absent.
    /// </summary>
    public void SetWeapon(int itemId)
    {

        PlayerEntity.weaponId = itemId; 
        PlayerEntity.projectileOrigin = null;
        foreach (Transform firstPersonWeapon in cameraWeaponSlot.transform)
        {
            firstPersonWeapon.gameObject.SetActive(false);
        }
        foreach (Transform thirdPersonWeapon in weaponSlot.transform)
        {
            thirdPersonWeapon.gameObject.SetActive(false);
        }

        if (itemId != -1 )
        {
            currentWeapon = firstPersonWeaponDictionary[itemId];
            currentWeapon.SetActive(true);

            current_3D_Weapon = thirdPersonWeaponDictionary[itemId];
            current_3D_Weapon.SetActive(true);
            // The third-person copy goes to the PlayerUI layer, the same layer
            // OnlyCastPlayerShadows gives the character meshes by default.
            current_3D_Weapon.layer = LayerMask.NameToLayer("PlayerUI");
            PlayerEntity.projectileOrigin = currentWeapon.transform?.Find("projectileOrigin")?.gameObject;
        }
    }

    /// <summary>
    /// Adds recoil to the camera controller's desired yaw and pitch; the same pitch value is sent
    /// in network updates.
    /// </summary>
    public void ApplyRecoil(float yawRecoil, float pitchRecoil)
    {
        cameraController.m_desiredYaw += yawRecoil;
        cameraController.m_desiredPitch += pitchRecoil;
    }

    /// <summary>
    /// Raises the player to the height of the closest terrain when it is below that height; with no
    /// terrain found it does nothing, and it only ever moves y upward.
    /// </summary>
    private void terrainHeightFix()
    {
        Terrain terrain = Misc.GetClosestCurrentTerrain(transform.position);
        if (terrain == null) { return; }

        float terrainHeight = terrain.SampleHeight(transform.position);

        if (transform.position.y < terrainHeight)
        {
            transform.position = new Vector3(transform.position.x, terrainHeight, transform.position.z);
        }
    }

    /// <summary>
    /// Terrain height at the point's x and z, or 0 when no terrain is found, so pings away from
    /// terrain report height 0.
    /// </summary>
    private float sampleTerrainHeight(Vector3 position)
    {
        Terrain terrain = Misc.GetClosestCurrentTerrain(position);
        if (terrain == null)
        {
            return 0;
        }
        return terrain.SampleHeight(position);
    }

    /// <summary>
    /// Automatic weapons fire while the key is held, others only on the frame it is pressed. A shot
    /// needs the equip to have finished, hit points other than zero, and more than shootCooldown
    /// seconds since lastShotTime. Guns and rocket launchers go to ShootWeapon, or ShootBurstWeapon
    /// for burst fire, and their attack effect is stopped on frames without a shot; miner weapons
    /// go to MineWeapon.
    /// </summary>
    private void Shoot()
    {

        bool canFireShot;
        if (weaponData != null)
        {
            shootButton = weaponData.isAutomatic ? inputHandler.FireKeyPressed : inputHandler.FireKeyPressedThisFrame;
            canFireShot = canShoot && HitPoints != 0 && Time.time - lastShotTime > weaponData.shootCooldown && shootButton;

            if (weaponData.isGun || weaponData.isRocketLauncher)
            {
                if (canFireShot)
                {
                    if (CurrentWeapon.hasAttackEffect)
                    {
                        CurrentWeapon.PlayAttackLocalEffect();
                    }
                    if(weaponData.isBurstFire)
                    {
                        if(!isShootingBurstWeapon)
                        {
                            StartCoroutine(ShootBurstWeapon());
                        }
                    }
                    else
                    {
                        // All bulletsPerTap rays go out in this one call, and the call takes a
                        // single round.
                        ShootWeapon(weaponData.bulletsPerTap);
                    }
                }
                else if(CurrentWeapon.hasAttackEffect)
                {
                    CurrentWeapon.UnPlayAttackLocalEffect();
                }
            }
            else if (canFireShot && weaponData.weaponType == Weapon.WEAPON_TYPE.MINER)
            {
                MineWeapon();
            }
        }
    }

    /// <summary>
    /// Mining is refused during the reload window or when dead; lastShotTime only advances when
    /// mining happens, so a refused attempt is tried again on the next frame.
    /// </summary>
    private void MineWeapon()
    {
        if (BreakShot())
        {
            return;
        }

        CurrentWeapon.Mining();
        lastShotTime = Time.time;
    }

    /// <summary>
    /// Fires bulletsPerTap single rays spaced by timeBetweenShots, both read once at the start.
    /// Each shot stamps lastShotTime, so the cooldown counts from the latest shot. If the weapon is
    /// unequipped mid-burst, ShootWeapon returns early on the null weaponData and only the log line
    /// remains.
    /// </summary>
    IEnumerator ShootBurstWeapon()
    {
        isShootingBurstWeapon = true;

        int bullets = weaponData.bulletsPerTap;
        float timeBetweenShots = weaponData.timeBetweenShots;
        for (int i = 0; i < bullets; i++)
        {
            if (weaponData == null)
            {
                Debug.Log("Error: Weapon data is null");
            }
            ShootWeapon();

            yield return new WaitForSeconds(timeBetweenShots);
        }

        isShootingBurstWeapon = false;
    }

    /// <summary>
    /// True during the reload window or with hit points at or below zero. For example, with
    /// lastReload 10.0 and reloadTime 1.5, shots are refused until Time.time passes 11.5.
    /// </summary>
    private bool BreakShot()
    {
        if (Time.time - lastReload < reloadTime)
        {
            return true;
        }

        if (HitPoints <= 0)
        {
            return true;
        }

        return false;
    }

    /*
     * 
     * Shoot function fires 'shotCount' (set by the server with some config) times per weapons (for shotgun)
     */
    private void ShootWeapon(int shotCount = 1)
    {
        // The checks run in order. A missing weapon, the reload window and death return silently.
        // An empty magazine plays the empty sound, and running returns without firing. Only after
        // all checks is one round taken, whatever shotCount is. Each ray fills slot i of five
        // parallel arrays, which go to the server together in one sendPlayerShot packet.
        if (weaponData == null)
        {
            return;
        }

        // A count of zero or less is treated as a single ray.
        if (shotCount <= 0) { shotCount = 1; }

        if (BreakShot()) { return; }

        bool isRocketLauncher = weaponData.isRocketLauncher;
        bool isShotgun = weaponData.isShotgun;
        bool isMeleeFlame = weaponData.isMeleeFlameAttack;

        bool playerHasAmmo = true;
        // Rocket launchers use rocketAmmo; every other weapon uses ammo.
        if (isRocketLauncher ? rocketAmmo <= 0 : ammo <= 0) { playerHasAmmo = false; }



        if (!playerHasAmmo)
        {
            // Stamping lastShotTime makes the empty click repeat at the weapon's cooldown rather
            // than every frame.
            lastShotTime = Time.time;
            AudioManager.Instance.playSound(weaponData.emptySound);
            return;
        }

        // Running blocks firing only after the ammo check, so a running player with an empty
        // weapon still hears the empty sound.
        if (IsRunning) { return; }

        hasFiredWeapon = true;

        /* Equipped weapon VFX (Muzzle Flash)*/

        float pitch = UnityEngine.Random.Range(0.95f - 0.1f, 0.95f + 0.2f);
        // The fire sound pitch was drawn between 0.85 and 1.15.
        if (isMeleeFlame && inputHandler.FireKeyPressedThisFrame)
        {
            CurrentWeapon.Fire(IsAiming);
            animator.Play(animator3D_Shoot);
            AudioManager.Instance.playSound(weaponData.fireSound, pitch);
        }
        else
        {
            CurrentWeapon.Fire(IsAiming);
            animator.Play(animator3D_Shoot);
            AudioManager.Instance.playSound(weaponData.fireSound, pitch);
        }
        
        lastShotTime = Time.time;
        if (isRocketLauncher)
        {

            rocketAmmo--;
        }
        else
        {
            ammo--;
        }

        UIManager.Instance.clipCapacityText.SetText(string.Format("{0}", ammo));
        UIManager.Instance.rocketCapacityText.SetText(string.Format("{0}", rocketAmmo));
        // One element per ray; every index is written by SetPacketData before sending, whether the
        // ray hit an NPC, scenery or nothing.
        int[] hitFlags = new int[shotCount];
        Vector3[] hitPoints = new Vector3[shotCount];
        string[] names = new string[shotCount];
        int[] npcIds = new int[shotCount];
        int[] hitShields = new int[shotCount];

        // Handles a ray that hit part of an NPC. NPCs whose type is not 0 get a head or body
        // flinch trigger according to the collider tag. Damage is estimated from the tag's hit
        // flag and the distance from the player to the NPC root, not to the hit point. Then a hit
        // marker is shown, local effects are spawned, and the ray's packet slot gets the root name
        // and NPC id.
        void OnRayHitNpc(NPC npc, RaycastHit hit, bool isRocket, int index, int hitShield)
        {
            if(npc.type != 0)
            {
                if (hit.collider.CompareTag(HEAD))
                {
                    npc.animator.SetTrigger(animator3D_HeadHit);
                }
                else
                {
                    npc.animator.SetTrigger(animator3D_BodyHit);
                }
            }
            
            Transform root = hit.transform.root;
            int hitFlag = GetHitFlag(hit.transform.tag);
            float damageEstimate = CalculateWeaponDamage(transform.position, root.position,
                    weaponData.maxDamage, weaponData.effectiveRange, hitFlag);
            CrosshairManager.Instance.CreateHitMarkerCoroutine(true,hit, isRocket);
            ApplyDamage(hit, npc.type, damageEstimate, hitFlag);
            SetPacketData(index, hitFlag, hit.point, root.name, npc.GetID(), hitShield);
        }

        // Writes one ray's result into the arrays captured from ShootWeapon.
        void SetPacketData(int index, int hitFlag, Vector3 hitPoint, string nameOfUnit, int npcId, int hitShield)
        {
            hitFlags[index] = hitFlag;
            hitPoints[index] = hitPoint;
            names[index] = nameOfUnit;
            npcIds[index] = npcId;
            hitShields[index] = hitShield;
        }

        // Read once before the loop, so every ray in this call reports the same start position.
        Vector3 projectileStartPos = PlayerEntity.GetProjectileOrigin();
        print("shotcount " + shotCount);
        for (int i = 0; i < shotCount; i++)
        {
            // Add random spread as the player is not aiming
            float spreadX = UnityEngine.Random.Range(-weaponData.horizontalSpread, weaponData.horizontalSpread);
            float spreadY = UnityEngine.Random.Range(-weaponData.verticleSpread, weaponData.verticleSpread);
            Vector2 spread = new Vector2(spreadX, spreadY);

            // Spread is an offset in screen pixels around the screen centre; for example, with
            // horizontal spread 20 on a 1920 by 1080 screen, x lands between 940 and 980.
            Vector2 crosshair = new Vector2(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f);
            Vector2 randomizedPoint = crosshair + spread;

            if (IsAiming && !isShotgun) // For shot gun, shoot randomly
            {
                randomizedPoint = crosshair;
            }
            Ray ray = cameraController.playerCam.ScreenPointToRay(randomizedPoint);
            Vector3 shootPointDirection = ray.direction;
            PlayerEntity.fireProjectile(shootPointDirection, weaponData.projectile);
            PlayerEntity.animator.Play(animator3D_Shoot);
            int hitShield = 0;
            // The ray stops at effectiveRange, skips the layers in excludeLayers and ignores
            // trigger colliders.
            if (Physics.Raycast(ray, out RaycastHit hit, weaponData.effectiveRange, ~excludeLayers, QueryTriggerInteraction.Ignore))
            {
                CheckDummyHit(hit);
                // A collider tagged Shield sets hitShield to 1, but the packet keeps that value
                // only for NPC hits; a non-NPC hit still reports 0.
                if (hit.collider.CompareTag(SHIELD))
                {
                    hitShield = 1;
                }
                // The NPC component is looked for on the root of the hit object's hierarchy, so a
                // hit on any child part counts.
                if (hit.transform.root.TryGetComponent(out NPC npc))
                {
                    OnRayHitNpc(npc, hit, isRocketLauncher, i, hitShield);
                }
                else
                {//Hit Environment
                    SetPacketData(i, 0, hit.point, "", -1, 0);
                }
            }
            else // No Target Hit, but create a hit at the end of the ray
            {
                // A miss reports the point at full range along the ray, with an empty name and NPC
                // id -1.
                SetPacketData(i, 0, ray.GetPoint(weaponData.effectiveRange), "", -1, 0);
            }
        }


        Vector3 directionFacing = cameraController.playerCam.transform.forward;
        // The direction sent is the camera's forward, not the spread ray directions.
        PacketManager.sendPlayerShot(projectileStartPos, directionFacing, hitFlags, hitPoints, names, npcIds, hitShields);

    }

    /// <summary>
    /// Damage is maxDamage times the range factor times hitFlag / 100, with the distance truncated
    /// to an int first. Example: effectiveRange 100, distance 50, maxDamage 40 and a body hit (flag
    /// 50) give a factor of log10(0.1 × 50) ≈ 0.699, so 40 × 0.699 × 0.5 ≈ 13.98, shown as 14.
    /// </summary>
    public float CalculateWeaponDamage(Vector3 PlayerPos, Vector3 NPCPos, int maxDamage, int effectiveRange, int hitFlag)
    {
        float distanceFromNpc = Vector3.Distance(PlayerPos, NPCPos);
        return maxDamage * CalcDamage(effectiveRange, (int)distanceFromNpc) * (hitFlag / 100f);
    }

    /// <summary>
    /// Range factor log10(10 × remaining / effectiveRange): 1 at point blank, 0 at 90% of the
    /// range, and negative beyond that. Once the distance reaches the range, the log of zero or a
    /// negative number is not finite.
    /// </summary>
    private static float CalcDamage(int effectiveRange, int distance)
    {
        int remaining = effectiveRange - distance;
        return Mathf.Log10((10.0f / effectiveRange) * remaining);
    }

    /// <summary>
    /// Chooses the impact effect by NPC type: type 3 sparks off a shield and bleeds elsewhere, type
    /// 9 sparks, and every other type bleeds. Floating damage numbers appear only for guns, so
    /// rocket hits show effects but no number; a Bullseye collider shows fixed text even at zero
    /// damage.
    /// </summary>
    public void ApplyDamage(RaycastHit hit, int npcType, float calculatedDamage, int hitFlag)
    {

        string effect;
        switch (npcType)
        {
            case 3:
                effect = hit.collider.CompareTag(SHIELD) ? SPARKS : BLOOD;
                break;
            case 9:
                effect = SPARKS;
                break;
            default:
                effect = BLOOD;
                break;
        }

        if (weaponData.isGun)
        {
            if (hit.collider.CompareTag(BULLSEYE))
            {
                CreateDamageText(hit, "Bullseye!");
            }
            else if (calculatedDamage > 0)
            {
                // Only create damage text if damage has done
                CreateDamageText(hit, hitFlag, calculatedDamage);
            }
        }
        CreateHitEffects(effect, hit, npcType, calculatedDamage);
    }

    /// <summary>
    /// Pooled damage popup shown for 1 s, red for a head hit (flag 100) and white otherwise; the
    /// value is rounded, so 13.98 shows 14.
    /// </summary>
    private void CreateDamageText(RaycastHit hit, int hitFlag, float calculatedDamage = 0)
    {
        GameObject damageTextObject = NetworkPooler.Instance.PooledInstantiate("FloatingDamageText", hit.point, Quaternion.identity);
        FloatingDamageText floatingDamageText = damageTextObject.GetComponent<FloatingDamageText>();
        floatingDamageText.MaxWaitTime = 1f;
        floatingDamageText.GetText().color = (hitFlag == 100) ? Color.red : Color.white;
        floatingDamageText.GetText().SetText(Mathf.RoundToInt(calculatedDamage).ToString());
    }

    /// <summary>
    /// Yellow text popup, used for the Bullseye case.
    /// </summary>
    private void CreateDamageText(RaycastHit hit, string textToDisplay)
    {
        GameObject damageTextObject = NetworkPooler.Instance.PooledInstantiate("FloatingDamageText", hit.point, Quaternion.identity);
        FloatingDamageText floatingDamageText = damageTextObject.GetComponent<FloatingDamageText>();
        floatingDamageText.MaxWaitTime = 1f;
        floatingDamageText.GetText().color = Color.yellow;
        floatingDamageText.GetText().SetText(textToDisplay);
    }

    /// <summary>
    /// Maps a collider tag to a damage percentage: Bullseye 200, Head 100, Body 50, Arm and Leg 30,
    /// Foot 20, and any other tag 0, which zeroes the damage. Bullseye and Head also post a
    /// headshot message on each call, so several head rays in one shotgun pull post several
    /// messages.
    /// </summary>
    public int GetHitFlag(string tag)
    {
        const int DirectBullsEyeHit = 200;
        const int DirectHit = 100;
        const int HalfDirectHit = 50;
        const int LegBulletHit = 30;
        const int FootHit = 20;
        const int NoHit = 0;

        switch (tag)
        {
            case BULLSEYE:
                ScoreManager.Instance.AddHeadShotMessage();
                return DirectBullsEyeHit;
            case HEAD:
                ScoreManager.Instance.AddHeadShotMessage();
                return DirectHit;
            case BODY:
                return HalfDirectHit;
            case ARM:
            case LEG:
                return LegBulletHit;
            case FOOT:
                return FootHit;
            default:
                return NoHit;
        }
    }

    /// <summary>
    /// For an object under a LobbyDummyController, records whether this hit landed on a DummyHead
    /// or DummyBody component of the exact hit transform. This overwrites the previous flags, and a
    /// non-NPC hit marker is shown when either one matched.
    /// </summary>
    private void CheckDummyHit(RaycastHit hit)
    {
        Transform dummyBase = hit.transform;
        LobbyDummyController lobbyDummyController = dummyBase.GetComponentInParent<LobbyDummyController>();
        if(lobbyDummyController == null)
        {
            return;
        }

        lobbyDummyController.hitHead = dummyBase.TryGetComponent<DummyHead>(out _);
        lobbyDummyController.hitBody = dummyBase.TryGetComponent<DummyBody>(out _);

        if(lobbyDummyController.hitHead || lobbyDummyController.hitBody)
        {
            CrosshairManager.Instance.CreateHitMarkerCoroutine(false, hit, weaponData.isRocketLauncher);
        }
    }

    /// <summary>
    /// Spawns a pooled effect at the hit point. If the effect has a VisualEffect, it gets a ground
    /// height from a downward ray, a blood colour by NPC type (brown for 8, green for 10 and 11,
    /// red otherwise) and a particle rate from the damage. The object returns to the pool after 5 s
    /// with a VisualEffect and 1 s without.
    /// </summary>
    private void CreateHitEffects(string effect, RaycastHit hit,int npcType, float estimatedDamage)
    {
        GameObject hitEffect = NetworkPooler.Instance.PooledInstantiate(effect, hit.point, Quaternion.identity);
        VisualEffect visualEffect = hitEffect.GetComponentInChildren<VisualEffect>();

        // Direction from the hit object's transform to the player, flattened onto the ground
        // plane, so the effect faces the player without tilting up or down.
        Vector3 impactPointToPlayerPosition = (transform.position - hit.transform.position).normalized;
        hitEffect.transform.forward = Vector3.ProjectOnPlane(impactPointToPlayerPosition, Vector3.up);
        if (visualEffect != null)
        {
            Ray ray = new Ray(hit.point, Vector3.down);
            Vector4 color;
            // The downward ray reaches up to 40 units on the Default layer; when it finds nothing,
            // TerrainHeight is not written on this use.
            if(Physics.Raycast(ray.origin, ray.direction, out RaycastHit terrainRayCast, 40, LayerMask.GetMask("Default")))
            {
                float heightOnTerrain = terrainRayCast.point.y;
                heightOnTerrain -= 0.4f; // Applied here so change can be visualized before build
                visualEffect.SetFloat("TerrainHeight", heightOnTerrain);
            }
            switch (npcType)
            {
                case 3:
                    color = Client.Instance.RedBloodColour * Client.Instance.colourIntensityModifier;
                    break;
                case 8:
                    color = Client.Instance.BrownBloodColour * Client.Instance.colourIntensityModifier;
                    break;
                case 10: case 11:
                    color = Client.Instance.GreenBloodColour * Client.Instance.colourIntensityModifier;
                    break;
                default:
                    color = Client.Instance.RedBloodColour * Client.Instance.colourIntensityModifier;
                    break;
            }

            visualEffect.SetVector4(Client.Instance.bloodID, color);
            // Damage between 0 and 250, both exclusive, is used as the rate; anything else,
            // including negative or non-finite estimates, falls back to 40. So 13.98 stays 13.98
            // and 300 becomes 40.
            float clampedDamage = estimatedDamage > 0 && estimatedDamage < 250 ? estimatedDamage : 40;
            visualEffect.SetFloat(visualEffect_Rate, clampedDamage);
        }

        NetworkPooler.Instance.PooledDestroy(effect, hitEffect, visualEffect == null? 1: 5);
    }

    /// <summary>
    /// Aiming is updated first, even while the chat box is in use; every other key waits until chat
    /// is closed. The potion and grenade keys end the method early after sending a click, which
    /// skips interaction, the hotbar and reload for that frame.
    /// </summary>
    private void HandleInput()
    {
        bool isAnyActionTrigger = false;
        HandleAiming();
        if (UIManager.Instance.ChatBox.UsingChatBox)
        {
            return;
        }

        // Casts from the screen centre with no range or layer limit, and sends nothing if nothing
        // is hit. An NPC ping sends the NPC's name with fixed coordinates (0, 1, 0). A player ping
        // sends that player's x and z with the terrain height there. Anything else sends the hit
        // point's x and z with the terrain height and an empty name.
        if (inputHandler.PingKeyPressed)
        {
            inputHandler.PingKeyPressed = false;
            Ray ray = cameraController.playerCam.ScreenPointToRay(new Vector3(Screen.width / 2f, Screen.height / 2f));
            RaycastHit hit;
            string objectName = "";
            if (Physics.Raycast(ray, out hit))
            {
                Collider hitObject = hit.collider;
                if (hitObject.transform.root.gameObject.GetComponent<NPC>() != null)
                {
                    objectName = hitObject.transform.root.gameObject.name;
                    PacketManager.sendPing(0, 1, 0, objectName);
                }
                else if (hitObject.transform.root.gameObject.GetComponent<PlayerEntity>() != null)
                {
                    objectName = hitObject.transform.root.gameObject.name;
                    float x = hitObject.gameObject.transform.position.x;
                    float z = hitObject.gameObject.transform.position.z;
                    float terrainHeight = sampleTerrainHeight(new Vector3(x, 0, z));
                    PacketManager.sendPing(x, terrainHeight, z, objectName);
                }
                else
                {
                    float x = hit.point.x;
                    float z = hit.point.z;
                    float terrainHeight = sampleTerrainHeight(new Vector3(x, 0, z));
                    PacketManager.sendPing(x, terrainHeight, z, "");
                }
            }
        }

        // Potions are used only while alive and below full health. The key flag is consumed
        // whether or not a potion is found, but at full health it is left set. The first inventory
        // slot holding item 8 is clicked.
        if (IsAlive() && HitPoints < MaxHitPoints)
        {
            if (inputHandler.DrinkPotionKeyPressed)
            {
                inputHandler.DrinkPotionKeyPressed = false;
                for (int i = 0; i < InventoryManager.Instance.inventoryItems.Length; i++)
                {
                    //if item in slot i is healing heart
                    if (InventoryManager.Instance.inventoryItems[i] == 8)
                    {
                        PacketManager.sendClickItem(8, i);
                        return;
                    }
                }
            }
        }

        // The grenade key clicks the first throwable item in inventory order.
        if (inputHandler.EquipGrenadeKeyPressed)
        {
            inputHandler.EquipGrenadeKeyPressed = false;

            for (int i = 0; i < InventoryManager.Instance.inventoryItems.Length; i++)
            {
                if (ItemDef.GetInstance().isThrowable(InventoryManager.Instance.inventoryItems[i]))
                {
                    PacketManager.sendClickItem(InventoryManager.Instance.inventoryItems[i], i);
                    return;
                }
            }
        }

        // Number keys 1 to 6 map to inventory slots 18 to 23, so Alpha3 gives 51 - 49 + 18 = 20.
        // Empty slots (-1) are ignored. With item 150 in equipment slot 0, a press previews a
        // build instead of clicking the item.
        for (int i = (int)KeyCode.Alpha1; i <= (int)KeyCode.Alpha6; i++)
        {
            KeyCode key = (KeyCode)i;
            int slot = i - (int)KeyCode.Alpha1 + 18;
            if (Input.GetKeyDown(key) && InventoryManager.Instance.inventoryItems[slot] != -1)
            {
                if (InventoryManager.Instance.equipmentItems[0] == 150)
                {
                    Debug.Log("Building");
                    BuildMode.Instance.preview(InventoryManager.Instance.inventoryItems[slot]);
                }
                else
                {
                    PacketManager.sendClickItem(InventoryManager.Instance.inventoryItems[slot], slot);
                }
            }
        }

        if (inputHandler.InteractKeyPressed)
        {
            inputHandler.InteractKeyPressed = false;
            /* Object to to interact with. If 2 objects are in front of the player, we take the one that it's closest to the player view */
            if (interactableGroundItem != null && interactableWorldObject != null)
            {
                // Setting isAnyActionTrigger stops the reload key from acting on the same frame.
                isAnyActionTrigger = true;
                InteractWithHighestDotObject();
            }
            else
            {
                if (interactableGroundItem != null)
                {
                    isAnyActionTrigger = true;
                    // The ground item's name is parsed as its item id, and positions are truncated
                    // to whole units.
                    PacketManager.sendPickupItem(int.Parse(interactableGroundItem.name), (int)interactableGroundItem.transform.position.x, (int)interactableGroundItem.transform.position.z);
                }

                if (interactableWorldObject != null)
                {
                    isAnyActionTrigger = true;
                    PacketManager.sendObjectClick(interactableWorldObject.name, (int)interactableWorldObject.transform.position.x, (int)interactableWorldObject.transform.position.z);
                }
            }
        }

        // The reload prompt shows whenever the relevant count is below the clip size. A weapon
        // that is neither a gun nor a rocket launcher compares 0 against ammoClipAmount, so it
        // shows the prompt whenever its clip size is above 0.
        if (weaponData != null)
        {
            int ammoToCheck = 0;
            if (weaponData.isGun)
            {
                ammoToCheck = ammo;
            }
            else if (weaponData.isRocketLauncher)
            {
                ammoToCheck = rocketAmmo;
            }

            if (ammoToCheck < weaponData.ammoClipAmount)
            {
                UIManager.Instance.ReloadIndicator.text = InputMessageHandler.Instance.Interpolate("[[Reload]]");
            }
            else
            {
                UIManager.Instance.ReloadIndicator.text = "";
            }
        }
        else
        {
            UIManager.Instance.ReloadIndicator.text = "";
        }

        /* Reload: Player presses Reload Key */
        if (weaponAnim != null && weaponData != null)
        {
            // True while layer 0 of the weapon's own animator is in a state named Reload;
            // ReloadWeapon will not request another reload then.
            bool reloadState = weaponAnim.GetCurrentAnimatorStateInfo(0).IsName("Reload");

            // The reload key flag is consumed only when the player is alive and no interaction
            // happened this frame; otherwise it stays set for a later frame.
            if (IsAlive() && !isAnyActionTrigger && inputHandler.ReloadKeyPressed)
            {
                inputHandler.ReloadKeyPressed = false;
                if (weaponData.isGun)
                {
                    /* Reload method player reload, passes in the current state of the player*/
                    ReloadWeapon(ammo, reloadState);
                }
                if (weaponData.isRocketLauncher)
                {
                    ReloadWeapon(rocketAmmo, reloadState);
                }
            }
        }

    }

    /// <summary>
    /// Aiming needs a gun or rocket launcher, being alive, and CanAim. In hold mode the player aims
    /// while the key is down; in toggle mode each press flips ToggleAiming and consumes the press.
    /// RunInputLockCount goes up once on entering aim and down once on leaving it. The release
    /// check at the end runs for any weapon, and CanAim false, set during ReloadCooldown, forces
    /// aim off.
    /// </summary>
    void HandleAiming()
    {
        if (weaponData != null)
        {
            if (weaponData.isGun || weaponData.isRocketLauncher)
            {

                if (IsAlive() && CanAim)
                {
                    if (inputHandler.AimKeyPressed)
                    {
                        if (!IsAiming)
                        {
                            RunInputLockCount++;
                        }
                        if (!SettingsMenu.Instance.ToggleADS)
                        {
                            IsAiming = true;
                        }
                        else
                        {
                            inputHandler.AimKeyPressed = false;
                            // Toggling off still sets IsAiming here; the release check below then
                            // clears it and drops the run lock in the same call.
                            inputHandler.ToggleAiming = !inputHandler.ToggleAiming;
                            IsAiming = true;
                        }
                    }
                }
            }
        }

        if ((SettingsMenu.Instance.ToggleADS ? !inputHandler.ToggleAiming : !inputHandler.AimKeyPressed) || !CanAim)
        {
            if (IsAiming)
            {
                RunInputLockCount--;
            }
            IsAiming = false;
        }
    }

    /// <summary>
    /// Compares the cosine between the camera's forward and the direction to each candidate, and
    /// the larger dot is nearer the view centre. For example, an item straight ahead scores 1 and
    /// an object 60 degrees off scores 0.5, so the item is picked up. While
    /// GroundItemManager.InteractingWithItem is set, the item is chosen regardless.
    /// </summary>
    void InteractWithHighestDotObject()
    {
        Vector3 playerForwardVector = cameraController.playerCam.transform.forward;
        Vector3 cameraPosition = cameraController.playerCam.transform.position;
        Vector3 vectorToGroundItem = (interactableGroundItem.transform.position - cameraPosition).normalized;
        Vector3 vectorToWorldObject = (interactableWorldObject.transform.position - cameraPosition).normalized;

        float dotItem = Vector3.Dot(playerForwardVector, vectorToGroundItem);
        float dotWorldObject = Vector3.Dot(playerForwardVector, vectorToWorldObject);

        if (dotItem > dotWorldObject || GroundItemManager.InteractingWithItem)
        {
            PacketManager.sendPickupItem(int.Parse(interactableGroundItem.name), (int)interactableGroundItem.transform.position.x, (int)interactableGroundItem.transform.position.z);
        }
        else
        {
            PacketManager.sendObjectClick(interactableWorldObject.name, (int)interactableWorldObject.transform.position.x, (int)interactableWorldObject.transform.position.z);
        }
    }

    public Weapon GetWeaponData()
    {
        return weaponData;
    }

    /// <summary>
    /// Acts only when the magazine is below its clip size. It cancels aiming along with its run
    /// lock and plays the body reload animation. It sends the /reload chat command and starts
    /// ReloadCooldown only when the weapon animator is not already in Reload and no cooldown is
    /// running.
    /// </summary>
    private void ReloadWeapon(int currentAmmo, bool reloadState)
    {

        if (currentAmmo < weaponData.ammoClipAmount)
        {
            //Ensures Zoom is Cancelled when reloading
            if (IsAiming)
            {
                RunInputLockCount--;
            }
            IsAiming = false;
            animator.Play(animator3D_Reload);

            if (!reloadState && canReload)
            {
                PacketManager.sendChatMessage("/reload");
                StartCoroutine(ReloadCooldown());
            }
        }
    }

    /// <summary>
    /// Blocks reloading and aiming for reloadTime seconds, read when the wait begins, then restores
    /// both and resets the body animator speed that mainPlayerUpdate scales, along with the weapon
    /// animator speed.
    /// </summary>
    IEnumerator ReloadCooldown()
    {
        canReload = false;
        CanAim = false;
        yield return new WaitForSeconds(reloadTime);
        CanAim = true;
        canReload = true;
        animator.speed = 1f;
        var weaponController = currentWeapon.GetComponent<WeaponController>();
        if (weaponController && currentWeapon != null){ 
            weaponController.SetAnimatorSpeedToDefault();
        }
    }

    public float GetPlayerMagnitude()
    {
        Vector3 flatMoveVector = new Vector3(playerController.m_finalMoveVector.x, 0, playerController.m_finalMoveVector.z);
        return flatMoveVector.magnitude;
    }

    /// <summary>
    /// True only while the player is controlled, running and pushing forward, with the controller's
    /// current speed at least LowestAllowedMagnitude.
    /// </summary>
    public bool CanPlayRunningEvents()
    {
        if(playerController.CurrentMagnitude < playerController.LowestAllowedMagnitude)
        {
            return false;
        }

        bool playerIsMovingForwards = inputHandler.GetMovementData().InputVectorY > 0f;

        return updatePlayer && IsRunning && playerIsMovingForwards;
    }

    /// <summary>
    /// Feeds the horizontal move vector to the animator in the player's local space, so strafing
    /// right gives a positive x. Footsteps go by distance: at 5 units per second and 60 frames per
    /// second about 0.083 units are added per frame, so a step sounds roughly every 30 frames. The
    /// position is then kept within 0 to 1999 on x and z.
    /// </summary>
    private void HandleMovement()
    {
        Vector3 flatMoveVector = new Vector3(playerController.m_finalMoveVector.x, 0, playerController.m_finalMoveVector.z);
        float movementMagnitude = flatMoveVector.magnitude;
        Vector3 localMoveVector = transform.InverseTransformDirection(flatMoveVector);

        animator.SetFloat(animatorXAxis, localMoveVector.x);
        animator.SetFloat(animatorZAxis, localMoveVector.z);
        animator.SetFloat(animatorVelocityMag, movementMagnitude);


        // In the air the counter is parked 0.01 under the threshold, so the first grounded frame
        // with any movement plays a landing step.
        if (playerController.m_characterController.isGrounded)
        {
            distanceTravelled += movementMagnitude * Time.deltaTime;
        }
        else
        {
            /* Player is in air, set to max so he can run right after landing */
            distanceTravelled = maxFootstepDistance - 0.01f;
        }

        if (distanceTravelled > maxFootstepDistance)
        {
            PlayFootstep();
            // The modulo carries the overshoot over to the next step.
            distanceTravelled %= maxFootstepDistance;
        }


        Vector3 playerPosition = transform.position;
        playerPosition.x = Mathf.Clamp(playerPosition.x, 0, 1999);
        playerPosition.z = Mathf.Clamp(playerPosition.z, 0, 1999);
        transform.position = playerPosition;
    }

    /// <summary>
    /// The int overload of Random.Range excludes its upper bound, so any clip from index 0 to Count
    /// - 1 can play. Running steps are pitched higher, at 1.5 to 1.8 against 1.1 to 1.4.
    /// </summary>
    private void PlayFootstep()
    {
        int footStepToPlay = UnityEngine.Random.Range(0, playerController.FootStepClips.Count);
        float footStepPitch = IsRunning ? UnityEngine.Random.Range(1.5f, 1.8f) : UnityEngine.Random.Range(1.1f, 1.4f);
        AudioManager.Instance.PlaySound(playerController.FootStepClips[footStepToPlay], footStepPitch);
    }

    /*grass stuff*/
    private void OnTriggerEnter(Collider other)
    {
        // Only TallGrass-tagged triggers change inTallGrass; leaving any one of them clears it,
        // even if another still overlaps.
        if (other.CompareTag("TallGrass"))
        {
            Debug.Log("In tall grass");
            inTallGrass = true;
        }
    }
    private void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("TallGrass"))
        {
            inTallGrass = false;
        }
    }

    /* Network-related functions */
    public void setId(int id)
    {
        this.id = id;
    }

    public int GetID()
    {
        return id;
    }

    public void setPlayerName (string playerName)
    {
        this.playerName = playerName;
    }

    /// <summary>
    /// Applies a server snapshot: health and name every time, but position and yaw only when x is
    /// above 0, so an update with x at 0 or below leaves the player where it is.
    /// </summary>
    public void ProcessEntityUpdate(int id, float x, float y, float z, int hitPoints, string name, float rotationY)
    {
        HitPoints = hitPoints;
        playerName = name;
        playerNameTextMesh.text = playerName;
        if (x > 0)
        {
            transform.position = new Vector3(x,y,z);
            transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles.x, rotationY, transform.rotation.eulerAngles.z);
        }

        Debug.Log($"Teleporting to: { x}, {y}, {z}");
    }

    /// <summary>
    /// Stops control, shows the full body, switches from the first-person to the third-person
    /// camera and points the grass renderers at it; CancelDeathCamera undoes each step.
    /// </summary>
    public void BeginDeathCamera()
    {
        updatePlayer = false;
        OnlyCastPlayerShadows(false, "PlayerUI");
        cameraController.playerCam.gameObject.SetActive(false);
        thirdPersonCamera.gameObject.SetActive(true);
        ChangeGrassCameraAssignment(thirdPersonCamera);
    }

    /// <summary>
    /// The player's own third-person camera is switched off first. Id -1 ends spectating through
    /// CancelDeathCamera; any other id hands the view to that player's third-person camera through
    /// PlayerEntity and retargets the grass.
    /// </summary>
    public void spectatePlayer(int playerId)
    {
        thirdPersonCamera.gameObject.SetActive(false);

        //stop spectation camera
        if (playerId == -1)
        {
            CancelDeathCamera();
            return;
        }

        spectatingPlayerId = playerId;
        PlayerEntity.spectatePlayer(playerId);
        ChangeGrassCameraAssignment(PlayerEntity.spectatedPlayersThirdPersonCamera);
    }

    /// <summary>
    /// Turns off the spectated player's camera if that player is still known, then restores the
    /// first-person view, body shadows, grass camera and control, and hides the respawn wait
    /// canvas. Control returns even at zero health, but Update then skips input until health rises.
    /// </summary>
    public void CancelDeathCamera()
    {
        PlayerEntity playerEntity = PlayerManager.Instance.GetPlayer(spectatingPlayerId);
        if (playerEntity != null)
        {
            if (playerEntity.thirdPersonCameraObject != null)
            {
                playerEntity.thirdPersonCameraObject.SetActive(false);
            }
        }
        thirdPersonCamera.gameObject.SetActive(false);
        cameraController.playerCam.gameObject.SetActive(true);
        ChangeGrassCameraAssignment(cameraController.playerCam);
        UIManager.Instance.hideInterface("RespawnWaitCanvas");
        OnlyCastPlayerShadows(true);
        updatePlayer = true;
    }

    /// <summary>
    /// Points every grass renderer found in Start at the given camera.
    /// </summary>
    private void ChangeGrassCameraAssignment(Camera cameraToAssign)
    {
        for (int i = 0; i < grassScript.Length; i++)
        {
            grassScript[i].AssignCamera(cameraToAssign);
        }
    }

    /// <summary>
    /// Applies server state for the local player. Ammo is clamped to the range 0 to clip size while
    /// a weapon is equipped. The score change is passed on as is, so a drop from 120 to 100 calls
    /// RemovePoints with -20. A positive reloadTime opens a new reload window that BreakShot
    /// enforces.
    /// </summary>
    public void mainPlayerUpdate(float reloadTime, float reloadSpeedMultiplier, int rocketAmmo, int ammo, int health, string animation, int score, int damage)
    {
        this.rocketAmmo = rocketAmmo;
        if (weaponData)
        {
            ammo = Misc.Clamp(ammo, 0, weaponData.ammoClipAmount);
        }
        this.ammo = ammo;
        HitPoints = health;

        int oldScore = this.score;
        this.score = score;
        this.damage = damage;
        int scoreReceived = score - oldScore;
        this.reloadSpeedMultiplier = reloadSpeedMultiplier;

        if (scoreReceived > 0)
        {
            ScoreManager.Instance.AddPoints(scoreReceived);
        }
        if (scoreReceived < 0)
        {
            ScoreManager.Instance.RemovePoints(scoreReceived);
        }

        if (reloadTime > 0)
        {
            lastReload = Time.time;
            this.reloadTime = reloadTime;

        }

        if (animation == "")
        {
            return;
        }

        // A non-empty animation plays the reload on body and weapon at reloadSpeedMultiplier and
        // starts ReloadCooldown, which sets the body speed back to 1. The speed multiplies the
        // current value, so two updates of 1.5 before that reset give 2.25.
        animator.speed *= this.reloadSpeedMultiplier;
        CurrentWeapon.playAnimation(this.reloadSpeedMultiplier, animation);
        animator.Play(animation);
        StartCoroutine(ReloadCooldown());
    }
    public int getPlayerRights()
    {
        return playerRights;
    }

    /// <summary>
    /// Used when a menu closes: stamps lastJumpTime with the current time and returns control only
    /// if the player is alive.
    /// </summary>
    public void UpdatePlayerOnMenuClose()
    {
        lastJumpTime = Time.time;
        if (IsAlive())
        {
            updatePlayer = true;
        }
    }

    /// <summary>
    /// Setting the maximum redraws the health bar with the current hit points.
    /// </summary>
    public int MaxHitPoints
    {
        get { return _maxHitPoints; }
        set
        {
            _maxHitPoints = value;
            playerHealthBar.ChangeMaxHealth(value, HitPoints);
        }
    }

    /// <summary>
    /// Running needs the run input, no aim or reload lock, and runEnergy of 0 or more, so energy of
    /// exactly 0 still allows it.
    /// </summary>
    public bool IsRunning => RunButtonPressed && RunInputLockCount == 0 && runEnergy >= 0;

    /// <summary>
    /// Negative values are stored as 0. Every set, even to the same value, redraws the health bar
    /// and updates the Dead animator flag, so death and revival follow from health alone.
    /// </summary>
    public int HitPoints
    {
        get { return _hitPoints; }
        set
        {
            if (value < 0)
            {
                value = 0;
            }
            _hitPoints = value;
            playerHealthBar.ChangeHealth(_hitPoints);
            SetDeathAnimation();
        }
    }

    public bool IsDead() => HitPoints <= 0;
    public bool IsAlive() => !IsDead();

    private void SetDeathAnimation()
    {
        animator.SetBool(animatorIsDead, IsDead());
    }

    public ChatBubble ChatBubble { 
        get;
        internal set; }
}
