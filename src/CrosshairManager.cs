using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

/// <summary>
/// This class is responsible for changing the Crosshair type on screen
/// and also for setting the current size of the crosshair so that the 
/// size increases with player movement speed. 
/// </summary>
public class CrosshairManager : MonoBehaviour
{
    //An instance of the crosshair manager.
    public static CrosshairManager Instance;
    private Image sniperCrosshairImage;
    private CanvasGroup canvasGroup;
    private Coroutine hitMarkerCoroutine;
    private RectTransform reticlePanel;
    private Image hitMarker, topReticleLine, bottomReticleLine, leftReticleLine, rightReticleLine, centerDot;
    private float currentSize;
    private readonly Dictionary<WeaponCrosshairType, Sprite> crosshairs = new Dictionary<WeaponCrosshairType, Sprite>();
    private readonly Dictionary<WeaponCrosshairType, Sprite> verticleCrosshairs = new Dictionary<WeaponCrosshairType, Sprite>();
    private float defaultAimInTime = 10.0f;
    private static readonly Color defaultColor = new Color(1.0f, 1.0f, 1.0f, 0.5f);
    private static readonly Color zeroAlpha = new Color(1.0f, 1.0f, 1.0f, 0.0f);
    /// <summary>
    /// Indexed by the integer value of WeaponCrosshairType, so the entry order must match that
    /// enum's order; a type whose value is past the last entry throws in SetDynamicCrossHair.
    /// </summary>
    private WeaponReticles[] reticles = new WeaponReticles[]
    {
        //on foot
        new WeaponReticles{Aiming = new ReticleConfig{topReticleLineColor = zeroAlpha, leftReticleLineColor = zeroAlpha, rightReticleLineColor = zeroAlpha, bottomReticleLineColor = zeroAlpha, centerDotColor = zeroAlpha},
                          NotAiming = new ReticleConfig{topReticleLineColor = zeroAlpha, leftReticleLineColor = defaultColor, rightReticleLineColor = defaultColor, bottomReticleLineColor = defaultColor, centerDotColor = defaultColor}},
        //shotgun
        new WeaponReticles{Aiming = new ReticleConfig{topReticleLineColor = zeroAlpha, leftReticleLineColor = zeroAlpha, rightReticleLineColor = zeroAlpha, bottomReticleLineColor = zeroAlpha, centerDotColor = zeroAlpha},
                          NotAiming = new ReticleConfig{topReticleLineColor = zeroAlpha, leftReticleLineColor = defaultColor, rightReticleLineColor = defaultColor, bottomReticleLineColor = zeroAlpha, centerDotColor = defaultColor}},
        //automatic
        new WeaponReticles{Aiming = new ReticleConfig{topReticleLineColor = zeroAlpha, leftReticleLineColor = zeroAlpha, rightReticleLineColor = zeroAlpha, bottomReticleLineColor = zeroAlpha, centerDotColor = zeroAlpha},
                          NotAiming = new ReticleConfig{topReticleLineColor = defaultColor, leftReticleLineColor = defaultColor, rightReticleLineColor = defaultColor, bottomReticleLineColor = defaultColor, centerDotColor = defaultColor}},
        //none
        new WeaponReticles{Aiming = new ReticleConfig{topReticleLineColor = zeroAlpha, leftReticleLineColor = zeroAlpha, rightReticleLineColor = zeroAlpha, bottomReticleLineColor = zeroAlpha, centerDotColor = zeroAlpha},
                          NotAiming = new ReticleConfig{topReticleLineColor = zeroAlpha, leftReticleLineColor = zeroAlpha, rightReticleLineColor = zeroAlpha, bottomReticleLineColor = zeroAlpha, centerDotColor = defaultColor}},
        //none
        new WeaponReticles{Aiming = new ReticleConfig{topReticleLineColor = zeroAlpha, leftReticleLineColor = zeroAlpha, rightReticleLineColor = zeroAlpha, bottomReticleLineColor = zeroAlpha, centerDotColor = zeroAlpha},
                          NotAiming = new ReticleConfig{topReticleLineColor = zeroAlpha, leftReticleLineColor = zeroAlpha, rightReticleLineColor = zeroAlpha, bottomReticleLineColor = zeroAlpha, centerDotColor = zeroAlpha}},
    };

    public class ReticleConfig
    {
        public Color topReticleLineColor;
        public Color leftReticleLineColor;
        public Color rightReticleLineColor;
        public Color bottomReticleLineColor;
        public Color centerDotColor;
    }

    public class WeaponReticles
    {
        public ReticleConfig Aiming;
        public ReticleConfig NotAiming;
    }

    // Called when the script instance is being loaded.
    private void Awake()
    {
        // The duplicate destroys only this component, not its GameObject, and still goes on to
        // initialize itself below.
        if (Instance == null)
            Instance = this;
        else
            Destroy(this);

        InitializeComponents();

        //set all the crosshairs for normal versions
        crosshairs.Add(WeaponCrosshairType.Sniper_Reticle, OnDemandLoader.Load<Sprite>("Textures/Crosshairs/Normal_SniperCrosshair"));
        crosshairs.Add(WeaponCrosshairType.Default_Reticle, OnDemandLoader.Load<Sprite>("Textures/Crosshairs/DefaultReticleSprite"));
        crosshairs.Add(WeaponCrosshairType.Shotun_Reticle, OnDemandLoader.Load<Sprite>("Textures/Crosshairs/ShotgunReticleSprite"));
        crosshairs.Add(WeaponCrosshairType.Automatic_Reticle, OnDemandLoader.Load<Sprite>("Textures/Crosshairs/AutomaticReticleSprite"));
        // No_Reticle maps to null, so the reticle lines get no sprite for that type.
        crosshairs.Add(WeaponCrosshairType.No_Reticle, null);

        //set all the crosshairs for verticle lines
        verticleCrosshairs.Add(WeaponCrosshairType.Sniper_Reticle, OnDemandLoader.Load<Sprite>("Textures/Crosshairs/Normal_SniperCrosshair"));
        verticleCrosshairs.Add(WeaponCrosshairType.Default_Reticle, OnDemandLoader.Load<Sprite>("Textures/Crosshairs/DefaultReticleVerticleSprite"));
        verticleCrosshairs.Add(WeaponCrosshairType.Shotun_Reticle, OnDemandLoader.Load<Sprite>("Textures/Crosshairs/ShotgunReticleVerticleSprite"));
        verticleCrosshairs.Add(WeaponCrosshairType.Automatic_Reticle, OnDemandLoader.Load<Sprite>("Textures/Crosshairs/AutomaticReticleVerticleSprite"));
        verticleCrosshairs.Add(WeaponCrosshairType.No_Reticle, null);
    }

    /// <summary>
    /// Initialize all the components required for the crosshair
    /// </summary>
    private void InitializeComponents()
    {
        // Initialize the component specific to shooting weapons
        sniperCrosshairImage = transform.GetChild(0).GetComponent<Image>();

        // Initiialize all the individual lines of our reticle. Order dependent
        reticlePanel = transform.GetChild(1).GetComponent<RectTransform>();
        // Children 0 to 4 of the reticle panel must stay in the order top, bottom, left, right,
        // center dot.
        topReticleLine = reticlePanel.GetChild(0).GetComponent<Image>();
        bottomReticleLine = reticlePanel.GetChild(1).GetComponent<Image>();
        leftReticleLine = reticlePanel.GetChild(2).GetComponent<Image>();
        rightReticleLine = reticlePanel.GetChild(3).GetComponent<Image>();
        centerDot = reticlePanel.GetChild(4).GetComponent<Image>();

        // The hit marker must stay the last child of this object, whatever is added before it.
        hitMarker = transform.GetChild(transform.childCount - 1).GetComponent<Image>();
        hitMarker.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);

        canvasGroup = GetComponent<CanvasGroup>();
        // Throws if no object tagged PostProcessing exists in the scene when this loads.
        ppVolume = GameObject.FindGameObjectWithTag("PostProcessing").GetComponent<Volume>();

        // Disable Sniper Reticle
        SetSniperCrosshairAlpha(0.0f);
    }

    /// <summary>
    /// This function defines and changes the size of the reticle.
    /// It increases with fire rate and resets to default when the 
    /// player stops firing
    /// </summary>
    /// <param name="restingSize">Reticle Resting Size</param>
    /// <param name="maxSize">Maximum Reticle Size</param>
    /// <param name="openSpeed">How long it takes for the reticle to open</param>
    /// <param name="closeSpeed">How long it takes for the reticle to close</param>
    /// <param name="player">Reference to the main player</param>
    /// <param name="type">The type of weapon this reticle represents</param>
    public void SetDynamicCrossHair(float restingSize, float maxSize, float openSpeed, float closeSpeed,
                                    Player player, WeaponCrosshairType type, int weaponID = -1)
    {
        // Runs every frame, so the sprite follows weapon switches without a separate call.
        SetCrossHairSprite(type);

        // Moving takes priority over firing; firing while standing still snaps the reticle to its
        // maximum size at once.
        if (player.IsMoving == true)
            currentSize = Mathf.Lerp(currentSize, maxSize, Time.deltaTime * openSpeed);
        else if (player.hasFiredWeapon == true)
            currentSize = maxSize;
        else
            currentSize = Mathf.Lerp(currentSize, restingSize, Time.deltaTime * closeSpeed);

        // Aiming fades every line in each entry to zero alpha, so the reticle disappears while
        // aiming down sights.
        WeaponReticles reticle = reticles[(int)type];
        ReticleConfig config = player.IsAiming ? reticle.Aiming : reticle.NotAiming;
        LerpColor(topReticleLine, config.topReticleLineColor);
        LerpColor(leftReticleLine, config.leftReticleLineColor);
        LerpColor(rightReticleLine, config.rightReticleLineColor);
        LerpColor(bottomReticleLine, config.bottomReticleLineColor);
        LerpColor(centerDot, config.centerDotColor);

        reticlePanel.sizeDelta = new Vector2(currentSize, currentSize);

        // Depth of field is switched off only while aiming with the grenade launcher and is
        // switched back on every other frame, which can undo what SetSniperCrosshairAlpha set.
        if (weaponID == (int)Weapon.WeaponID.GrenadeLauncher && Player.Instance.IsAiming == true)
            SetDepthOfField(false);
        else
            SetDepthOfField(true);
    }

    /// <summary>
    /// Used to enable the crosshair
    /// </summary>
    public void EnableCrosshair(bool isEnabled)
    {
        canvasGroup.alpha = isEnabled ? 1 : 0;
    }

    private void LerpColor(Image image, Color targetColor)
    {
        // With defaultAimInTime 10 at 60 fps, each frame covers about a sixth of the remaining
        // colour difference.
        image.color = Color.Lerp(image.color, targetColor, Time.deltaTime * defaultAimInTime);
    }

    /// <summary>
    /// Sets the Sniper Crosshair
    /// </summary>
    /// <param name="type">The type of Sniper crosshair that must be drawn onscreen</param>
    public void SetSniperCrosshair(WeaponCrosshairType type)
    {
        sniperCrosshairImage.gameObject.SetActive(true);
        // Throws KeyNotFoundException for a type that was never added in Awake.
        sniperCrosshairImage.sprite = crosshairs[type];
    }

    /// <summary>
    /// Used to change the sprite of the crosshair when the 
    /// player switches weapons or picks up a new one
    /// </summary>
    /// <param name="type">The type of crosshair that must be drawn onscreen</param>
    private void SetCrossHairSprite(WeaponCrosshairType type)
    {
        topReticleLine.sprite = verticleCrosshairs[type];
        leftReticleLine.sprite = crosshairs[type];
        rightReticleLine.sprite = crosshairs[type];
        bottomReticleLine.sprite = verticleCrosshairs[type];
    }

    /// <summary>
    /// This method creates a hitmarker coroutine responsible
    /// for flashing a small white marker on the crosshair whenever
    /// the user successfully hits an enemy
    /// </summary>
    public void CreateHitMarkerCoroutine(bool playHitAudio, RaycastHit hit, bool isRocketLauncher)
    {
        //launchers don't get a hitmarker
        if (isRocketLauncher == true)
            return;

        // Stopping the running flash lets a new hit restart the marker from full scale instead of
        // running two fades at once.
        if (hitMarkerCoroutine != null)
            StopCoroutine(hitMarkerCoroutine);

        hitMarkerCoroutine = StartCoroutine(HitMarker());

        if (playHitAudio == true)
        {
            float pitch = UnityEngine.Random.Range(0.85f, 1.25f);
            // Needs a hit with a collider; a default RaycastHit here throws when playHitAudio is
            // true.
            if (hit.collider.CompareTag("Shield") == true)
            {
                AudioManager.Instance.playSound("Bullet_Sheild_Hit", pitch);
            }
            else
            {
                // The upper bound is exclusive, so rng is 0, 1 or 2 and one of the three branches
                // always runs.
                int rng = UnityEngine.Random.Range(0, 3);

                if (rng == 0)
                    AudioManager.Instance.playSound("Hit_Enemy", pitch);
                else if (rng == 1)
                    AudioManager.Instance.playSound("Hit_Enemy2", pitch);
                else if (rng == 2)
                    AudioManager.Instance.playSound("Hit_Enemy3", pitch);
            }
        }
    }

    /// <summary>
    /// The code that makes the Hitmarker visible on the UI
    /// </summary>
    /// <returns></returns>
    private IEnumerator HitMarker()
    {
        float progress = 0.0f;
        float duration = 0.75f;

        Color transparentColor = new Color(1.0f, 1.0f, 1.0f, 0.0f);
        Color normal = new Color(1.0f, 1.0f, 1.0f, 0.5f);

        Vector3 scale = new Vector3(0.75f, 0.75f, 0.0f);
        hitMarker.transform.localScale = scale;

        hitMarker.color = transparentColor;

        // progress runs from 0 to 1 over duration seconds, about 0.75 s; because it is fed back
        // into Lerp, the marker nears full colour and zero scale well before the end.
        while (progress < 1.0f)
        {
            hitMarker.color = Color.Lerp(hitMarker.color, normal, progress);
            hitMarker.transform.localScale = Vector3.Lerp(hitMarker.transform.localScale, Vector3.zero, progress);
            progress += Time.deltaTime / duration;
            yield return null;
        }

        // Cleared so the next hit does not stop a coroutine that has already finished.
        hitMarkerCoroutine = null;
    }

    public void SetSniperCrosshairAlpha(float alpha)
    {
        Color color = sniperCrosshairImage.color;
        color.a = alpha;
        sniperCrosshairImage.color = color;

        // Only an exact alpha of 1 turns on the scope lens distortion; any other value, including
        // partial fades, turns it off.
        if (alpha == 1.0f)
        {
            SetLensDistortion(0.7f);        //this is the magic number
            SetDepthOfField(false);
        }
        else
        {
            SetLensDistortion(0.0f);
            SetDepthOfField(true);
        }
    }


    private void SetLensDistortion(float distortionIntensity)
    {
        // TryGet leaves the cached field unchanged in use and does nothing when the profile has no
        // such override.
        if (ppVolume.profile.TryGet(out lensDistortion) == true)
        {
            lensDistortion.intensity.value = distortionIntensity;
        }
    }

    private void SetDepthOfField(bool isActive)
    {
        if (ppVolume.profile.TryGet(out depthOfField) == true)
        {
            depthOfField.active = isActive;
        }
    }

    private Volume ppVolume;
    private LensDistortion lensDistortion;
    private DepthOfField depthOfField;
}
