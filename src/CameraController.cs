using System;
using UnityEngine;

/// <summary>
/// First-person look from CameraInputData: yaw turns the player body, pitch tilts this camera rig.
/// InputHandler has already applied invert Y; raw input (SettingsMenu) turns off the smoothing.
/// </summary>
public class CameraController : MonoBehaviour
{
    private const string PREFS_SENS = "Sensitivity";

    [Header("Input Data")]
    [SerializeField] private CameraInputData camInputData;

    public Camera playerCam;

    /// <summary>
    /// Degrees per second for a look input of 1. SettingsMenu sets it and stores it in the prefs,
    /// which are read back at Start.
    /// </summary>
    public float sensitivity = 5f;

    /// <summary>
    /// Pitch follows Unity's x rotation, so negative looks up.
    /// </summary>
    [SerializeField] private float minPitch = -85f;
    [SerializeField] private float maxPitch = 85f;
    [SerializeField] private float smoothAmount = 20f;
    [SerializeField] private float aimAssistSpeed = 5f;

    /// <summary>
    /// Angles the view turns to. Input, recoil and aim assist add to these; the applied angles
    /// follow them.
    /// </summary>
    [NonSerialized] public float m_desiredYaw;
    [NonSerialized] public float m_desiredPitch;

    private float m_yaw;
    private float m_pitch;
    private Transform m_body;

    public Ray CameraRay => new Ray(playerCam.transform.position, playerCam.transform.forward);

    private void Awake()
    {
        if (playerCam == null)
            playerCam = GetComponentInChildren<Camera>();

        FirstPersonController controller = GetComponentInParent<FirstPersonController>();
        m_body = controller != null ? controller.transform : transform.root;
    }

    private void Start()
    {
        sensitivity = PlayerPrefs.GetFloat(PREFS_SENS, sensitivity);

        m_yaw = m_desiredYaw = m_body.eulerAngles.y;
        float pitch = transform.localEulerAngles.x;
        m_pitch = m_desiredPitch = pitch > 180f ? pitch - 360f : pitch;
    }

    private void Update()
    {
        // While no-clipping, the free camera takes the look input.
        if (camInputData == null || Client.NoClipped)
            return;

        FollowExternalYaw();

        m_desiredYaw += camInputData.InputVectorX * sensitivity * Time.deltaTime;
        m_desiredPitch -= camInputData.InputVectorY * sensitivity * Time.deltaTime;
        m_desiredPitch = Mathf.Clamp(m_desiredPitch, minPitch, maxPitch);

        bool rawInput = SettingsMenu.Instance != null && SettingsMenu.Instance.ToggleRawInput;
        if (rawInput)
        {
            m_yaw = m_desiredYaw;
            m_pitch = m_desiredPitch;
        }
        else
        {
            float t = Mathf.Clamp01(smoothAmount * Time.deltaTime);
            m_yaw = Mathf.Lerp(m_yaw, m_desiredYaw, t);
            m_pitch = Mathf.Lerp(m_pitch, m_desiredPitch, t);
        }

        SetRotation();
    }

    /// <summary>
    /// Applies the current angles: yaw to the player body, pitch to this rig.
    /// </summary>
    public void SetRotation()
    {
        m_pitch = Mathf.Clamp(m_pitch, minPitch, maxPitch);
        m_body.rotation = Quaternion.Euler(0f, m_yaw, 0f);
        transform.localRotation = Quaternion.Euler(m_pitch, 0f, 0f);
    }

    /// <summary>
    /// Turns the view part of the way toward a world direction (a target the gamepad aim assist
    /// picked) and applies it.
    /// </summary>
    public void AddAimAssist(Vector3 direction)
    {
        float targetYaw = MathF.Atan2(direction.x, direction.z) * (180f / MathF.PI);
        float targetPitch = -MathF.Asin(Mathf.Clamp(direction.y, -1f, 1f)) * (180f / MathF.PI);
        float t = Mathf.Clamp01(aimAssistSpeed * Time.deltaTime);

        m_desiredYaw = Mathf.LerpAngle(m_desiredYaw, targetYaw, t);
        m_desiredPitch = Mathf.Clamp(Mathf.Lerp(m_desiredPitch, targetPitch, t), minPitch, maxPitch);
        m_yaw = m_desiredYaw;
        m_pitch = m_desiredPitch;
        SetRotation();
    }

    /// <summary>
    /// A teleport sets the body's yaw directly; the view then continues from there.
    /// </summary>
    private void FollowExternalYaw()
    {
        float difference = (m_body.eulerAngles.y - m_yaw) % 360f;
        if (difference < 0f)
            difference += 360f;

        if (difference > 0.1f && difference < 359.9f)
        {
            m_yaw = m_body.eulerAngles.y;
            m_desiredYaw = m_yaw;
        }
    }
}
