/*
 * Drives the on-screen copy of a player from update messages and keeps its model, held weapon and
 * skin in step. ProcessUpdateMessage stores the latest position, yaw, look angle, animation axes
 * and flag bits. Update then eases the transform toward them, and FixedUpdate eases the animator
 * parameters and keeps the body above the terrain. While id is -1 none of that runs, and only then
 * do the PPdetector triggers swap volumes and skyboxes. setWeapon picks an animator controller and
 * shows the matching held model, whose projectileOrigin child the firing methods spawn from.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Networking;
using UnityEngine.Rendering;
using Weapons.Projectiles;
using Random = UnityEngine.Random;

public class PlayerEntity : MonoBehaviour
{
    /// <summary>
    /// SetSkin deactivates these skins before activating the chosen one; GetSkinID reports the
    /// equipped skin's index here, or -1 when it is not in the list.
    /// </summary>
    [SerializeField] private List<PlayableCharacterSkin> skinList = new List<PlayableCharacterSkin>();

    public ChatBubble ChatBubble { get; internal set; }

    [NonSerialized] public PlayableCharacterSkin CurrentlyEquippedSkin;

    /// <summary>
    /// The trigger handlers swap these, so they must be assigned before this entity enters or
    /// leaves a PPdetector trigger.
    /// </summary>
    internal Volume volumeMain, volumeMashroom;
    internal Material skyMain, skyMashroom;

    public static event Action OnDetectPP;
    public static event Action OnDetectClosePP;

    public Transform FirstPersonCameraPivot;

    [SerializeField] private GameObject playerRendererBackgroundObjects;

    /// <summary>
    /// These are static and so shared by every instance: the first Awake loads each controller and
    /// later instances reuse it.
    /// </summary>
    private static RuntimeAnimatorController meleeController, gunController, pistolController, bowController,
        gloveController;

    /// <summary>
    /// These are flag bits from the last message: bit 0 drives the Aiming bool and bit 1 sets the
    /// Jump trigger, so a value of 3 means aiming while jumping.
    /// </summary>
    private int playerFlags;
    private float playerLookAngle;
    /// <summary>
    /// This is the snap distance in InterpolatePosition and the per-second easing rate for rotation
    /// and animation. It is also a value passed to grenade force and pooled destroy calls.
    /// </summary>
    const float constSmooth = 10f;
    private Quaternion playerYRotation;
    private float playerAnimX, playerAnimZ;
    private float playerMagnitude;

    private Vector3 currVelocity = Vector3.zero;

    private Texture2D playerSkinTexture;

    private Transform _Skins;

    [HideInInspector] public PlayerEntity SpectatedPlayer;

    [NonSerialized] public Camera spectatedPlayersThirdPersonCamera;

    [NonSerialized] public GameObject thirdPersonCameraObject;

    [HideInInspector] public GameObject projectileOrigin;

    [HideInInspector] public int weaponId;
    
    /// <summary>
    /// This stays -1 until SetID is called. At -1, Update and FixedUpdate do nothing and the
    /// trigger handlers act, while muzzle flashes play only when it is not -1.
    /// </summary>
    private int id = -1;

    public int GetID()
    {
        return id;
    }

    public void SetID(int id)
    {
        this.id = id;
    }
    
    private string voiceID = "null";

    public string GetVoiceID()
    {
        return voiceID;
    }

    public void SetVoiceID(string voiceID)
    {
        this.voiceID = voiceID;
    }

    public int GetSkinID()
    {
        return skinList.IndexOf(CurrentlyEquippedSkin);
    }

    [HideInInspector] public Animator animator;

    private static readonly int animator_VerticalLook = Animator.StringToHash("VerticalLook");
    private static readonly int animator_xAxis = Animator.StringToHash("xAxis");
    private static readonly int animator_zAxis = Animator.StringToHash("zAxis");
    private static readonly int animator_Magnitude = Animator.StringToHash("VelocityMagnitude");

    /// <summary>
    /// This is the time of the last message, or of Start; Update removes the entity once more than
    /// 5 seconds pass without one.
    /// </summary>
    private float lastUpdate;
    /// <summary>
    /// This is added to the received look angle before it reaches VerticalLook; setWeapon sets it
    /// to 20 or 5 by weapon type.
    /// </summary>
    private float lookAngleOffset = 20;

    private Vector3 lastPacketPosition;
    private Vector3 targetPosition;
    private Vector3 velocity;

    public string[] playerTextureURLS = new string[1];

    private void Awake()
    {
        if (meleeController == null)
        {
            meleeController =
                OnDemandLoader.Load<RuntimeAnimatorController>("Models/Player/Player_MeleeStance_Controller");
        }

        if (gunController == null)
        {
            gunController = OnDemandLoader.Load<RuntimeAnimatorController>("Models/Player/Player_GunStance_Controller");
        }

        if (bowController == null)
        {
            bowController = OnDemandLoader.Load<RuntimeAnimatorController>("Models/Player/Player_bowStance_Controller");
        }

        if (pistolController == null)
        {
            pistolController =
                OnDemandLoader.Load<RuntimeAnimatorController>("Models/Player/Player_pistolStance_Controller");
        }

        if (gloveController == null)
        {
            gloveController = OnDemandLoader.Load<RuntimeAnimatorController>("Models/Player/Glove_Controller");
        }

        // The Canvas is optional; when present the chat bubble is read from a fixed path, and the
        // name label only if its transform exists.
        Transform canvasTransform = transform.Find("Canvas");

        // Check if the "Canvas" object has been found
        if (canvasTransform != null)
        {
            // Try to find the "ChatBubble" script in the subsequent path
            ChatBubble =
                canvasTransform.Find("CanvasContainer/ChatBubbleContainer/ChatBubble").GetComponent<ChatBubble>();

            Transform playerEntityNameTransform = canvasTransform.Find("CanvasContainer/Name");

            if (playerEntityNameTransform != null)
            {
                PlayerEntityName = playerEntityNameTransform.GetComponent<TextMeshProUGUI>();
            }
        }

        _Skins = transform.Find("Skins");
    }

    // Start is called before the first frame update
    public void Start()
    {
        animator = gameObject.GetComponent<Animator>();

        targetPosition = transform.position;
        lastUpdate = Time.time;

        // Without a Player component, the controller, input, first-person and UI cameras, shader
        // and camera helpers and background objects are removed; input is deactivated before its
        // component is destroyed.
        if (GetComponent<Player>() == null)
        {
            Destroy(GetComponent<FirstPersonController>());

            Destroy(GetComponent<CharacterController>());
            PlayerInput input = GetComponent<PlayerInput>();
            if (input != null)
            {
                input.DeactivateInput();
                Destroy(input);
            }

            Destroy(GetComponent<InputHandler>());

            Destroy(GetComponent<GamePadInputEvents>());
            Destroy(transform.Find("FirstPersonCamera_Holder").gameObject);
            Destroy(transform.Find("PlayerUICamera").gameObject);
            Destroy(GetComponent<ShaderInteractor>());
            Destroy(GetComponent<UICameraPositioner>());
            Destroy(playerRendererBackgroundObjects);
        }

        // This must run before setWeapon, which looks up held models in the dictionary filled
        // here.
        InitWeaponSystems();

        thirdPersonCameraObject = transform.Find("ThirdPerson_Camera").gameObject;
        thirdPersonCameraObject.SetActive(false);
    }

    private List<GameObject> thirdPersonWeaponList = new List<GameObject>();
    [SerializeField] internal List<Transform> listOfManualInitWeaponslot = new List<Transform>();
    private readonly Dictionary<int, GameObject> thirdPersonWeaponDictionary = new Dictionary<int, GameObject>();

    /// <summary>
    /// Collects the children of the right-hand weapon bone plus the manual slots and keys each one
    /// by its object name parsed as an int. A name that is not an integer throws FormatException,
    /// and when two names match, the later one, which is a manual slot, wins.
    /// </summary>
    internal void InitWeaponSystems()
    {
        foreach (Transform child in transform
                     .Find("Root/Hips/Spine_01/Spine_02/Spine_03/Clavicle_R/Shoulder_R/Elbow_R/Hand_R/Weapon").gameObject
                     .transform)
        {
            thirdPersonWeaponList.Add(child.gameObject);
        }

        foreach (Transform child in listOfManualInitWeaponslot)
        {
            thirdPersonWeaponList.Add(child.gameObject);
        }


        foreach (var weapon in thirdPersonWeaponList)
        {
            thirdPersonWeaponDictionary[Int32.Parse(weapon.name)] = weapon;
        }
    }

    [NonSerialized] public TextMeshProUGUI PlayerEntityName;
    private string playerName;

    [HideInInspector] public GameObject currentWeapon;

    // Update is called once per frame
    private void Update()
    {
        if (id == -1)
        {
            return;
        }

        // For example, with lastUpdate at 12.0 and Time.time at 17.1, 5.1 seconds have passed, so
        // the entity is handed to PlayerManager for removal and skips interpolation.
        if (Time.time - lastUpdate > 5.0f)
        {
            PlayerManager.Instance.RemovePlayer(this);
            return;
        }

        InterpolateEntity();
    }

    private void FixedUpdate()
    {
        //Does not like being called in other updates
        if (id == -1)
        {
            return;
        }

        InterpolateAnimation();
        // This runs after Update has moved the transform, so a target below ground is lifted back
        // onto the terrain.
        terrainHeightFix();
    }

    /// <summary>
    /// Finds the other entity by id, turns on its third-person camera and keeps a reference to that
    /// camera here.
    /// </summary>
    public void spectatePlayer(int playerId)
    {
        PlayerManager playerManager = PlayerManager.Instance;
        PlayerEntity target = playerManager.GetPlayer(playerId).GetComponent<PlayerEntity>();
        spectatedPlayersThirdPersonCamera = target.thirdPersonCameraObject.GetComponent<Camera>();
        spectatedPlayersThirdPersonCamera.gameObject.SetActive(true);
    }

    private void InterpolateEntity()
    {
        //Interpolate other players position, rotation and animations here
        InterpolatePosition();
        InterpolateRotation();
    }

    public void ResetJumpTrigger()
    {
        animator.ResetTrigger("Jump");
    }

    private void InterpolatePosition()
    {
        // A gap of 10 units or more, such as a teleport, snaps at once. Smaller gaps are smoothed
        // with a 0.1 second damping time, and currVelocity carries the damping state between
        // frames.
        if ((Vector3.Distance(transform.position, targetPosition)) >= constSmooth)
        {
            transform.position = targetPosition;
            return;
        }

        transform.position =
            Vector3.SmoothDamp(transform.position, targetPosition, ref currVelocity, 0.1f);
    }


    private void InterpolateRotation()
    {
        Vector3 currentRotation = transform.eulerAngles;
        // LerpAngle takes the short way round, so easing from 350 to 10 degrees passes through 0.
        // At 60 fps t is 10/60, so each frame closes about a sixth of the remaining angle.
        currentRotation.y = Mathf.LerpAngle(currentRotation.y, playerYRotation.eulerAngles.y,
            constSmooth * Time.deltaTime);
        transform.eulerAngles = currentRotation;
    }

    private void InterpolateAnimation()
    {
        //Interpolate other players animations here
        animator.SetFloat(animator_VerticalLook,
            Mathf.Lerp(animator.GetFloat(animator_VerticalLook), playerLookAngle + lookAngleOffset,
                constSmooth * Time.deltaTime));
        animator.SetFloat(animator_xAxis,
            Mathf.Lerp(animator.GetFloat(animator_xAxis), playerAnimX, constSmooth * Time.deltaTime));
        animator.SetFloat(animator_zAxis,
            Mathf.Lerp(animator.GetFloat(animator_zAxis), playerAnimZ, constSmooth * Time.deltaTime));
        animator.SetFloat(animator_Magnitude,
            Mathf.Lerp(animator.GetFloat(animator_Magnitude), playerMagnitude, constSmooth * Time.deltaTime));

        // The trigger is set again on every fixed step while the last message carried bit 1, until
        // a new message clears it or ResetJumpTrigger runs.
        if ((playerFlags & (1 << 1)) == (1 << 1))
        {
            animator.SetTrigger("Jump");
        }

        animator.SetBool("Aiming", (playerFlags & (1 << 0)) == (1 << 0));
    }

    /// <summary>
    /// Stores one message's state for the interpolation methods and restarts the 5 second timeout.
    /// forceAnim must not be null, and an empty string means no forced state. The name is kept only
    /// when the label exists, so without the label GetName returns null.
    /// </summary>
    public void ProcessUpdateMessage(int id, float x, float y, float z, float rotationY, float lookAngle, string name,
        float animX, float animZ,
        float magnitude, int flags, string forceAnim)
    {
        if (PlayerEntityName != null)
        {
            Debug.Log(PlayerEntityName);
            PlayerEntityName.text = name;
            playerName = name;
        }

        lastPacketPosition = transform.position;
        targetPosition = new Vector3(x, y, z);

        // This is measured from where the entity is drawn now, not from the previous received
        // position.
        velocity = targetPosition - lastPacketPosition;

        playerYRotation = Quaternion.Euler(transform.rotation.eulerAngles.x, rotationY,
            transform.rotation.eulerAngles.z);

        playerLookAngle = lookAngle;
        playerAnimX = animX;
        playerAnimZ = animZ;
        playerMagnitude = magnitude;
        playerFlags = flags;

        if (forceAnim.Length > 0)
        {
            // Sends the animator straight into the named state, bypassing the transitions driven
            // by the eased parameters.
            animator.Play(forceAnim);
        }

        lastUpdate = Time.time;
    }

    /// <summary>
    /// The offset resets to 20 first, so types that set no offset of their own use 20, and NONE
    /// keeps the current controller. All held models are then hidden and only the one keyed by
    /// itemId is shown. An itemId of -1, or one not in the dictionary, leaves every model hidden
    /// and projectileOrigin null.
    /// </summary>
    public void setWeapon(int itemId)
    {
        Weapon.WEAPON_TYPE type = ItemDef.GetInstance().getType(itemId);

        lookAngleOffset = 20;

        switch (type)
        {
            case Weapon.WEAPON_TYPE.GUN:
                animator.runtimeAnimatorController = gunController;
                break;
            case Weapon.WEAPON_TYPE.BOW:
                animator.runtimeAnimatorController = bowController;
                break;
            case Weapon.WEAPON_TYPE.SWORD:
                lookAngleOffset = 20;
                animator.runtimeAnimatorController = meleeController;
                break;
            case Weapon.WEAPON_TYPE.PISTOL:
                lookAngleOffset = 5;
                animator.runtimeAnimatorController = pistolController;
                break;
            case Weapon.WEAPON_TYPE.MINER:
                lookAngleOffset = 5;
                animator.runtimeAnimatorController = meleeController;
                break;
            case Weapon.WEAPON_TYPE.GLOVE:
                animator.runtimeAnimatorController = gloveController;
                lookAngleOffset = 5;
                break;
            case Weapon.WEAPON_TYPE.NONE:
                break;
        }

        weaponId = itemId;
        // Cleared on every weapon change and set again from the new weapon's projectileOrigin child;
        // fireProjectile returns early while it is null.
        projectileOrigin = null;

        //Deactivate all weapons
        foreach (Transform child in transform
                     .Find("Root/Hips/Spine_01/Spine_02/Spine_03/Clavicle_R/Shoulder_R/Elbow_R/Hand_R/Weapon").gameObject
                     .transform)
        {
            child.gameObject.SetActive(false);
        }

        //Deactivate manual init slots
        foreach (Transform child in listOfManualInitWeaponslot)
        {
            child.gameObject.SetActive(false);
        }

        Debug.Log($"Activate {itemId}");

        //Activate correct weapon
        if (itemId != -1 && thirdPersonWeaponDictionary.TryGetValue(itemId, out GameObject weapon))
        {
            weapon.SetActive(true);
            currentWeapon = weapon;
            // The origin is optional; without it fireProjectile returns early and
            // GetProjectileOrigin gives Vector3.zero.
            projectileOrigin = weapon.transform.Find("projectileOrigin")?.gameObject;
            SetLayerRecursively(currentWeapon, "Default");
        }
    }

    private void SetLayerRecursively(GameObject target, string newLayer)
    {
        if (null == target)
        {
            return;
        }

        target.layer = LayerMask.NameToLayer(newLayer);

        foreach (Transform child in target.transform)
        {
            if (null == child)
            {
                continue;
            }

            SetLayerRecursively(child.gameObject, newLayer);
        }
    }

    /// <summary>
    /// A throwable plays the throw animation and fires 0.7 seconds later, using whatever
    /// projectileOrigin is current at that moment. Any other weapon fires and plays the shoot
    /// animation in the same frame.
    /// </summary>
    public IEnumerator processWeaponFire(Vector3 direction, string projectile)
    {
        if (ItemDef.GetInstance().isThrowable(weaponId))
        {
            animator.Play("3D_ThrowNade");
            yield return new WaitForSeconds(0.7f);
            fireProjectile(direction, projectile);
        }
        else
        {
            fireProjectile(direction, projectile);
            animator.Play("3D_Shoot");
        }
    }

    public Vector3 GetProjectileOrigin()
    {
        if (projectileOrigin)
        {
            return projectileOrigin.transform.position;
        }

        return Vector3.zero;
    }

    /// <summary>
    /// The skin is found by child name under Skins. Each listed skin is deactivated with per-skin
    /// failures logged, so the rest still run, and then the target is activated. The special stat
    /// is pushed only for the Player while the lobby canvases are open.
    /// </summary>
    public void SetSkin(string skin)
    {
        PlayableCharacterSkin target = _Skins.Find(skin).GetComponent<PlayableCharacterSkin>();
        CurrentlyEquippedSkin = target;
        for (int i = 0; i < skinList.Count; i++)
        {
            try
            {
                skinList[i].DeactivateSkin();
            }
            catch (Exception e)
            {
                Debug.Log(e.ToString());
            }
        }

        target.ActivateSkin();
        if (GetComponent<Player>() != null && UIManager.Instance.IsGameLobbyCanvasesActive())
        {
                SetSpecialStat(skin);
        }
    }

    private void SetSpecialStat(string skin)
    {
        PreGameManager.Instance.SetSpecialStat(skin);
    }

    /// <summary>
    /// Downloads only the first URL and, on success, sets it as _BaseMap on each enabled skinned
    /// renderer whose name contains Character_; on failure nothing changes. Reading
    /// renderer.material gives each renderer its own material instance.
    /// </summary>
    public IEnumerator GetAndSetPlayerTexture(GameObject mainPlayer)
    {
        //the range needs to updated at the top whenever we add new urls to the array

        int randomURLS = Random.Range(0, 5);
        using UnityWebRequest www = UnityWebRequestTexture.GetTexture(playerTextureURLS[0]);
        yield return www.SendWebRequest();
        if (www.result != UnityWebRequest.Result.Success)
            yield break;
        playerSkinTexture = DownloadHandlerTexture.GetContent(www);
        SkinnedMeshRenderer[] characters = mainPlayer.GetComponentsInChildren<SkinnedMeshRenderer>();

        foreach (var character in characters)
        {
            if (character.enabled && character.gameObject.name.Contains("Character_"))
            {
                character.material.SetTexture("_BaseMap", playerSkinTexture);
            }
        }
    }

    /// <summary>
    /// checks if the weapon is an auto or semi auto where large muzzle flash is needed
    /// </summary>
    public bool IsFuturisticWeapon()
    {
        // Only these ids select the futuristic muzzle flash in fireProjectile.
        return weaponId == 0
               || weaponId == 4
               || weaponId == 5
               || weaponId == 6 || weaponId == 12;
    }

    /// <summary>
    /// Does nothing when the projectile name or origin is null. The seven Level_n_FlameAttack names
    /// spawn no pooled object and start the FlameProjectile on the held model's origin. Grenade
    /// gets Projectile.ApplyForce with constSmooth, and every other name gets
    /// ProjectileBase.ApplyForce.
    /// </summary>
    public void fireProjectile(Vector3 direction, string projectile)
    {
        if (projectile == null)
        {
            return;
        }

        if (projectileOrigin == null)
        {
            return;
        }

        Quaternion rotation = Quaternion.identity;
        bool flameThrower = false;
        if (projectile == "Level_1_FlameAttack"
            || projectile == "Level_2_FlameAttack"
            || projectile == "Level_3_FlameAttack"
            || projectile == "Level_4_FlameAttack"
            || projectile == "Level_5_FlameAttack"
            || projectile == "Level_6_FlameAttack"
            || projectile == "Level_7_FlameAttack")
        {
            flameThrower = true;
            rotation = projectileOrigin.transform.rotation;
        }

        GameObject projectileGameObject = null;
        if (!flameThrower)
        {
            projectileGameObject =
                NetworkPooler.Instance.PooledInstantiate(projectile, projectileOrigin.transform.position, rotation);
        }

        if (projectile != "Grenade" && !flameThrower)
        {
            projectileGameObject.GetComponent<ProjectileBase>().ApplyForce(direction);
        }
        else if (flameThrower)
        {
            GameObject currentWeapon = thirdPersonWeaponDictionary[weaponId];
            projectileOrigin = currentWeapon.transform.Find("projectileOrigin")?.gameObject;
            projectileOrigin.transform.GetComponent<FlameProjectile>()
                .InstantiateOrigin(this, projectileOrigin.transform, projectile);
        }
        else
        {
            projectileGameObject.GetComponent<Projectile>().ApplyForce(direction, constSmooth);
        }

        //if we have a projectileOrigin
        //and coming from another player rather than ourselves
        //play the muzzle flash vfx
        if (id != -1)
        {
            // Futuristic ids use the large flash, ids 14 and 23 get none, and every other weapon
            // uses the normal flash.
            if (IsFuturisticWeapon())
            {
                NetworkPooler.Instance.PooledPlayEffect("FuturisticMuzzleFlash", projectileOrigin.transform.position,
                    projectileOrigin.transform.rotation, 3);
            }
            else if (weaponId != 14
                     && weaponId != 23
                    )
            {
                NetworkPooler.Instance.PooledPlayEffect("NormalMuzzleFlash", projectileOrigin.transform.position,
                    projectileOrigin.transform.rotation, 3);
            }
        }


        NetworkPooler.Instance.PooledDestroy(projectile, projectileGameObject, constSmooth);
    }

    /// <summary>
    /// Lifts the entity to the closest terrain's height when it is below it. For example, y 4.2
    /// over ground at 5.0 becomes 5.0, while positions above ground are left alone.
    /// </summary>
    void terrainHeightFix()
    {
        Terrain terrain = Misc.GetClosestCurrentTerrain(transform.position);
        float heightAtPosition = terrain.SampleHeight(transform.position);

        if (transform.position.y < heightAtPosition)
        {
            transform.position = new Vector3(transform.position.x, heightAtPosition, transform.position.z);
        }
    }

    //Might be easier to adjust the snapshot to the player position
    public void SetLastPositionAfterTeleportation(Vector3 position)
    {
        // Sets both fields so that InterpolatePosition heads for the new spot: from 10 or more
        // units away it snaps on the next Update, and from closer it is smoothed.
        lastPacketPosition = position;
        targetPosition = position;
    }

    /// <summary>
    /// Fires OnDetectPP, then shows the Mashroom volume and skybox in place of the main ones;
    /// OnTriggerExit reverses this and fires OnDetectClosePP.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("PPdetector"))
        {
            //only get fog if it's the active player

            if (id == -1)
            {
                OnDetectPP?.Invoke();

                volumeMain.gameObject.SetActive(false);
                volumeMashroom.gameObject.SetActive(true);
                RenderSettings.skybox = skyMashroom;
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("PPdetector"))
        {
            //only reset fog if it's the active player

            if (id == -1)
            {
                OnDetectClosePP?.Invoke();

                volumeMain.gameObject.SetActive(true);
                volumeMashroom.gameObject.SetActive(false);
                RenderSettings.skybox = skyMain;
            }
        }
    }

    public string GetName()
    {
        return playerName;
    }
}
