using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Moves the local player each frame from MovementInputData through its CharacterController:
/// walk or run relative to the player's yaw, jump, gravity, and the knockback that Player applies.
/// </summary>
[RequireComponent(typeof(CharacterController))]
public class FirstPersonController : MonoBehaviour
{
    [Header("Input Data")]
    [SerializeField] private MovementInputData movementInputData;

    /// <summary>
    /// Current speeds in units per second. Underwater they are scaled down from the Max values,
    /// which the character stats message sets along with these.
    /// </summary>
    [Header("Speeds")]
    public float WalkSpeed = 4f;
    public float RunSpeed = 7f;
    public float MaxWalkSpeed = 4f;
    public float MaxRunSpeed = 7f;

    /// <summary>
    /// Below this horizontal speed the player counts as standing, which ends sprint.
    /// </summary>
    public float LowestAllowedMagnitude = 1f;

    [Header("Jump and Gravity")]
    [SerializeField] private float jumpSpeed = 6f;
    [SerializeField] private float gravity = 20f;
    [SerializeField] private float stickToGroundForce = 5f;
    /// <summary>
    /// Seconds after the last jump, or after a menu closed, before another jump is taken.
    /// </summary>
    [SerializeField] private float jumpCooldown = 0.25f;

    [Header("Audio")]
    public List<AudioClip> FootStepClips = new List<AudioClip>();

    [Header("Events")]
    public UnityEvent OnJumpEvent = new UnityEvent();
    public UnityEvent OnLandEvent = new UnityEvent();

    [NonSerialized] public CharacterController m_characterController;
    /// <summary>
    /// Velocity moved with this frame: x and z from input or knockback, y from jump and gravity.
    /// </summary>
    [NonSerialized] public Vector3 m_finalMoveVector;

    /// <summary>
    /// Horizontal speed of the last move.
    /// </summary>
    public float CurrentMagnitude { get; private set; }

    private Player m_player;
    // Starts true so that standing still at spawn does not count as a landing.
    private bool m_previouslyGrounded = true;

    private void Awake()
    {
        m_characterController = GetComponent<CharacterController>();
    }

    private void Start()
    {
        m_player = GetComponent<Player>();
        // Falls back to the asset InputHandler writes, when none was assigned here.
        if (movementInputData == null && TryGetComponent(out InputHandler inputHandler))
        {
            movementInputData = inputHandler.GetMovementData();
        }
    }

    private void Update()
    {
        // While no-clipping, the free camera moves instead and the player stays put.
        if (m_characterController == null || movementInputData == null || Client.NoClipped)
            return;

        bool grounded = m_characterController.isGrounded;

        // Stick input is kept within the unit circle, so diagonals are not faster.
        float inputX = movementInputData.InputVectorX;
        float inputY = movementInputData.InputVectorY;
        float inputLength = Mathf.Sqrt(inputX * inputX + inputY * inputY);
        if (inputLength > 1f)
        {
            inputX /= inputLength;
            inputY /= inputLength;
        }

        Vector3 forward = new Vector3(transform.forward.x, 0f, transform.forward.z).normalized;
        Vector3 right = new Vector3(transform.right.x, 0f, transform.right.z).normalized;

        // Player.IsRunning also holds the run locks (aiming) and the run energy.
        bool running = movementInputData.runPressed && (m_player == null || m_player.IsRunning);
        float speed = running ? RunSpeed : WalkSpeed;
        if (m_player != null)
            speed *= m_player.speedMultiplier;

        Vector3 horizontal = (forward * inputY + right * inputX) * speed;
        m_finalMoveVector.x = horizontal.x;
        m_finalMoveVector.z = horizontal.z;

        if (grounded)
        {
            m_finalMoveVector.y = -stickToGroundForce;

            if (movementInputData.JumpClicked && CanJump())
                Jump();
        }
        else
        {
            m_finalMoveVector.y -= gravity * Time.deltaTime;
        }

        // While a knockback runs, its push replaces the input's x and z.
        if (m_player != null)
            m_player.ApplyKnockback(ref m_finalMoveVector);

        m_characterController.Move(m_finalMoveVector * Time.deltaTime);
        CurrentMagnitude = new Vector3(m_finalMoveVector.x, 0f, m_finalMoveVector.z).magnitude;

        bool groundedNow = m_characterController.isGrounded;
        if (groundedNow && !m_previouslyGrounded)
            OnLandEvent.Invoke();
        m_previouslyGrounded = groundedNow;
    }

    private bool CanJump()
    {
        if (m_player == null)
            return true;

        // Steep ground (Player.CanJump), a knockback, an open menu or a recent jump block it.
        return m_player.CanJump
               && !m_player.isBeingKnockedBack
               && m_player.updatePlayer
               && Time.time - m_player.lastJumpTime > jumpCooldown;
    }

    private void Jump()
    {
        // The press is used up, so holding the key gives one jump.
        movementInputData.JumpClicked = false;
        m_finalMoveVector.y = jumpSpeed;

        if (m_player != null)
        {
            // Sent with the next player update as the jump bit.
            m_player.jumpTrigger = 1;
            m_player.lastJumpTime = Time.time;
        }

        OnJumpEvent.Invoke();
    }
}
