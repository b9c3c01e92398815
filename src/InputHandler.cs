/*
 * Connects Unity's PlayerInput component to the rest of the game: action callbacks write public
 * flags that other scripts poll, and Update reads the Look, Move and WeaponSway actions each frame
 * into the camera, movement and sway data objects. Nothing is read while Client.NoClipped is set,
 * and look and move are zeroed when the player's updatePlayer flag is off. Fire edge detection
 * spans the frame: callbacks set FireKeyPressed, Update-time readers check
 * FireKeyPressedThisFrame, and LateUpdate stores the state for the next frame. Sprint is worked
 * out each frame from the sprint flag, the toggle-sprint setting and the player controller's
 * current speed.
 */
using System;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Events;

public class InputHandler : MonoBehaviour
{
    [Space]
    [Header("Input Data")]
    [SerializeField] private CameraInputData cameraInputData;
    [SerializeField] private CameraController camController;
    [SerializeField] private MovementInputData movementInputData;
    /// <summary>
    /// Fetched from the same GameObject in Awake; Update enables it only while a gamepad is the
    /// active device.
    /// </summary>
    private GamePadInputEvents gamePadEvents;
    
    [SerializeField] private WeaponSway weaponSwayData;

    public UnityEvent GameStatsOpenEvent = new UnityEvent();
    public UnityEvent GameStatsClose = new UnityEvent();

    /// <summary>
    /// Written only in LateUpdate, so during Update it still holds the fire state from the end of
    /// the previous frame.
    /// </summary>
    public bool FireKeyWasPressedLastFrame
    {
        get;
        private set;
    }
    
    /// <summary>
    /// True for one frame per press: OnFire sets FireKeyPressed in frame N, so during frame N's
    /// Update this is true; LateUpdate then copies true into FireKeyWasPressedLastFrame, and from
    /// frame N+1 it stays false until the key is released and pressed again.
    /// </summary>
    public bool FireKeyPressedThisFrame
    {
        get
        {
            return FireKeyPressed && FireKeyWasPressedLastFrame == false;
        }
    }

    /// <summary>
    /// Latched state for toggle sprint, flipped once per press and cleared when forward input stops
    /// or the player slows below the allowed magnitude.
    /// </summary>
    private bool isSprinting = false;

    [field: NonSerialized] public bool ToggleAiming = false;
    [field: NonSerialized] public bool UsingGamePad = false;
    /// <summary>
    /// Flags set from WasPressedThisFrame keep whatever the most recent callback of their action
    /// wrote; nothing in this class clears them each frame.
    /// </summary>
    [field: NonSerialized] public bool InteractKeyPressed = false;
    [field: NonSerialized] public bool PingKeyPressed = false;
    [field: NonSerialized] public bool ChatKeyPressed = false;
    [field: NonSerialized] public bool DrinkPotionKeyPressed = false;
    [field: NonSerialized] public bool EquipGrenadeKeyPressed = false;
    [field: NonSerialized] public bool PauseKeyPressed = false;
    [field: NonSerialized] public bool ReloadKeyPressed = false;
    [field: NonSerialized] public bool AimKeyPressed = false;
    [field: NonSerialized] public bool InventoryKeyPressed = false;
    [field: NonSerialized] public bool VoiceChatMenuKeyPressed = false;
    /// <summary>
    /// Read only by GetMovementInputData, which clears it to consume a press in toggle-sprint mode.
    /// </summary>
    [field: NonSerialized] bool SprintKeyPressed = false;
    [field: NonSerialized] public bool PushToTalkKeyPressed = false;
    [field: NonSerialized] public bool SwapWeaponKeyPressed = false;
    [field: NonSerialized] public bool IsXboxController = false;

    private PlayerInput input;
    private InputAction lookAction;
    private InputAction moveAction;
    private InputAction weaponSwayAction;

    /// <summary>
    /// Driven by the started and canceled phases, so it stays true for as long as the fire action
    /// is held.
    /// </summary>
    [field: NonSerialized] public bool FireKeyPressed = false;
    [field: NonSerialized] public bool UI_Submit = false;
    [field: NonSerialized] public bool UI_Submit_Released = false;
    [field: NonSerialized] public bool UI_Cancel = false;
    [field: NonSerialized] public bool UI_Cancel_Released = false;
    [field: NonSerialized] public bool UI_Drop_Item = false;

    private void Awake()
    {
        input = GetComponent<PlayerInput>();
        // These names must match actions in the PlayerInput's action asset; the lookups are done
        // once here and reused every frame.
        lookAction = input.actions.FindAction("Look");
        moveAction = input.actions.FindAction("Move");
        weaponSwayAction = input.actions.FindAction("WeaponSway");
        gamePadEvents = this.GetComponent<GamePadInputEvents>();
    }

    void Start()
    {
        // Puts both data objects in a reset state before the first Update writes to them.
        cameraInputData.ResetInput();
        movementInputData.ResetInput();
        // Listeners are attached in Start, so invoking either event before Start reaches neither
        // handler.
        GameStatsOpenEvent.AddListener(HandleOpenGameStatsCanvas);
        GameStatsClose.AddListener(HandleHideGameStatsCanvas);
    }

    private void Update()
    {
        // When false, look and move below are written as zero, while weapon sway is still read.
        var updatePlayer = Player.Instance.updatePlayer;

        if (Client.NoClipped)
            return;

        // Runs before HandleMove, so its forward-input test sees the InputVectorY written in the
        // previous frame.
        GetMovementInputData();
        HandleLook(updatePlayer);
        HandleMove(updatePlayer);
        HandleSway();
        // Skipped by the early return while no-clipped, so the component keeps its last enabled
        // state during that time.
        gamePadEvents.enabled = UsingGamePad;
    }

    private void HandleLook(bool updatePlayer)
    {
        Vector2 look = lookAction.ReadValue<Vector2>();
        // Y inversion applies only to mouse and keyboard; with a gamepad the setting is ignored.
        var isToggleYEnabled = !UsingGamePad && SettingsMenu.Instance.ToggleInvertY;
        cameraInputData.InputVectorX = updatePlayer ? look.x : 0;
        cameraInputData.InputVectorY = updatePlayer ? look.y : 0;
        // Negation comes after the zeroing, so a player who isn't being updated still gets 0.
        cameraInputData.InputVectorY = isToggleYEnabled ? -cameraInputData.InputVectorY : cameraInputData.InputVectorY;
    }

    private void HandleMove(bool updatePlayer)
    {
        Vector2 move = moveAction.ReadValue<Vector2>();
        movementInputData.InputVectorX = updatePlayer ? move.x : 0;
        movementInputData.InputVectorY = updatePlayer ? move.y : 0;
    }

    private void HandleSway()
    {
        Vector2 sway = weaponSwayAction.ReadValue<Vector2>();
        weaponSwayData.SwayX = sway.x;
        weaponSwayData.SwayY = sway.y;
    }

    private void LateUpdate()
    {
        // Runs after every Update, which lets FireKeyPressedThisFrame compare the current fire
        // state with the previous frame's.
        FireKeyWasPressedLastFrame = FireKeyPressed;
    }

    public MovementInputData GetMovementData()
    {
        return movementInputData;
    }

    public void OnDeviceChanged(PlayerInput input)
    {
        // With no paired device, input is treated as keyboard and mouse.
        if (input.devices.Count <= 0)
        {
            UsingGamePad = false;
            return;
        }
        // Any first device whose name isn't exactly Keyboard counts as a gamepad.
        UsingGamePad = !input.devices[0].device.name.Equals("Keyboard");

        // Only updated for gamepads, so switching to keyboard keeps the last controller type; a
        // gamepad counts as Xbox unless its name contains DualShock.
        if (UsingGamePad)
            IsXboxController = !input.devices[0].name.Contains("DualShock");
    }

    public void OnPause(InputAction.CallbackContext context)
    {
        PauseKeyPressed = context.action.WasPressedThisFrame();
    }

    public void OnJump(InputAction.CallbackContext context)
    {
        if (Client.NoClipped)
        {
            return;
        }

        movementInputData.JumpClicked = context.action.WasPressedThisFrame();
    }

    public void OnInteract(InputAction.CallbackContext context)
    {
        if (Client.NoClipped)
            return;

        InteractKeyPressed = context.action.WasPressedThisFrame();
    }

    public void OnInventory(InputAction.CallbackContext context)
    {
        if (Client.NoClipped)
            return;

        InventoryKeyPressed = context.action.WasPressedThisFrame();
    }

    public void OnReload(InputAction.CallbackContext context)
    {
        if (Client.NoClipped)
            return;

        ReloadKeyPressed = context.action.WasPressedThisFrame();
    }

    public void OnVoiceChatMenu(InputAction.CallbackContext context)
    {
        if (Client.NoClipped)
            return;

        // Passes true only from a callback in the frame the action was pressed, and false from
        // later phases.
        UIManager.Instance.HandleVoiceTabMenu(context.action.WasPressedThisFrame());

        // started raises GameStatsOpenEvent and canceled raises GameStatsClose, whose handler
        // hides InGameStatsCanvas.
        if (context.started)
        {
            GameStatsOpenEvent?.Invoke();
        }
        else if (context.canceled)
        {
            GameStatsClose?.Invoke();
        }
    }

    public void OnFire(InputAction.CallbackContext context)
    {
        if (Client.NoClipped)
            return;

        if (context.started)
        {
            FireKeyPressed = true;
        }
        else if (context.canceled)
        {
            FireKeyPressed = false;
        }
    }

    public void OnHoldAim(InputAction.CallbackContext context)
    {
        if (Client.NoClipped)
            return;

        if (context.started)
        {
            AimKeyPressed = true;
        }
        else if (context.canceled)
        {
            AimKeyPressed = false;
        }
    }

    public void OnPressAim(InputAction.CallbackContext context)
    {
        if (Client.NoClipped)
            return;

        if (context.started)
        {
            AimKeyPressed = true;
        }
        else if (context.canceled)
        {
            AimKeyPressed = false;
        }
    }

    public void OnPushToTalk(InputAction.CallbackContext context)
    {
        if (Client.NoClipped)
            return;

        if (context.started)
        {
            PushToTalkKeyPressed = true;
        }
        else if (context.canceled)
        {
            PushToTalkKeyPressed = false;
        }
    }

    public void OnPing(InputAction.CallbackContext context)
    {
        if (Client.NoClipped)
            return;

        PingKeyPressed = context.action.WasPressedThisFrame();
    }

    public void OnSprint(InputAction.CallbackContext context)
    {
        if (Client.NoClipped)
            return;

        SprintKeyPressed = context.action.WasPressedThisFrame();
    }

    public void OnChat(InputAction.CallbackContext context)
    {
        // Not gated by Client.NoClipped, so chat presses are recorded while no-clipped.
        ChatKeyPressed = context.action.WasPressedThisFrame();
    }

    public void OnDrinkPotion(InputAction.CallbackContext context)
    {
        if (Client.NoClipped)
            return;

        DrinkPotionKeyPressed = context.action.WasPressedThisFrame();
    }

    public void OnEquipGrenade(InputAction.CallbackContext context)
    {
        if (Client.NoClipped)
            return;

        EquipGrenadeKeyPressed = context.action.WasPressedThisFrame();
    }

    public void OnSwapWeapon(InputAction.CallbackContext context)
    {
        if (Client.NoClipped)
            return;

        SwapWeaponKeyPressed = context.action.WasPressedThisFrame();
    }

    public void OnUISubmit(InputAction.CallbackContext context)
    {
        if (Client.NoClipped)
            return;

        // Press and release are read in the same callback, so in the release frame UI_Submit
        // becomes false and UI_Submit_Released true.
        UI_Submit = context.action.WasPressedThisFrame();
        UI_Submit_Released = context.action.WasReleasedThisFrame();
    }

    public void OnUICancel(InputAction.CallbackContext context)
    {
        if (Client.NoClipped)
            return;

        UI_Cancel = context.action.WasPressedThisFrame();
        UI_Cancel_Released = context.action.WasReleasedThisFrame();
    }

    public void OnUIDropItem(InputAction.CallbackContext context)
    {
        if (Client.NoClipped)
            return;

        UI_Drop_Item = context.action.WasPressedThisFrame();
    }

    void HandleOpenGameStatsCanvas()
    {
        if (Client.NoClipped)
            return;

        if (UIManager.Instance.IsInGameInstance)
        {
        }
    }

    void HandleHideGameStatsCanvas()
    {
        if (Client.NoClipped)
            return;

        // Runs when the voice chat menu action is canceled, through GameStatsClose.
        UIManager.Instance.hideInterface("InGameStatsCanvas");
    }

    /// <summary>
    /// Decides the sprint state each frame and copies the result into the movement data and
    /// Player.Instance.RunButtonPressed.
    /// </summary>
    void GetMovementInputData()
    {
        if (Client.NoClipped)
            return;

        var playerController = Player.Instance.playerController;

        // Sprint stops with no forward or back input, or when the controller is slower than its
        // minimum; RunReleased is set here but runPressed is left unchanged, while the player flag
        // is cleared directly.
        if (movementInputData.InputVectorY == 0 || playerController.CurrentMagnitude < playerController.LowestAllowedMagnitude)
        {
            isSprinting = false;
            movementInputData.RunClicked = false;
            movementInputData.RunReleased = true;
            Player.Instance.RunButtonPressed = false;
        }
        else
        {
            if (UsingGamePad == false)
            {
                // Toggle mode consumes the press by clearing SprintKeyPressed, so one press flips
                // sprint once: when not sprinting, a press gives isSprinting true, RunClicked true
                // and RunReleased false, and the next press reverses all three.
                if (SettingsMenu.Instance.ToggleSprintInput && SprintKeyPressed)
                {
                    SprintKeyPressed = false;
                    isSprinting = !isSprinting;
                    movementInputData.RunClicked = isSprinting;
                    movementInputData.RunReleased = !isSprinting;
                }
                else if (SettingsMenu.Instance.ToggleSprintInput == false)
                {
                    // Hold mode: sprint follows the key flag directly in each frame.
                    movementInputData.RunClicked = SprintKeyPressed;
                    movementInputData.RunReleased = !SprintKeyPressed;
                }
            }

            // On a gamepad a press only sets RunClicked and nothing here clears it, so sprint
            // lasts until the reset branch runs when movement stops or slows.
            if (UsingGamePad && SprintKeyPressed == true)
            {
                movementInputData.RunClicked = true;
                movementInputData.RunReleased = false;
            }
            // runPressed is a latch: RunClicked sets it, RunReleased clears it, and if neither is
            // set it keeps its previous value.
            if (movementInputData.RunClicked == true)
            {
                movementInputData.runPressed = true;
            }
            if (movementInputData.RunReleased == true)
            {
                movementInputData.runPressed = false;
            }
            Player.Instance.RunButtonPressed = movementInputData.runPressed;
        }
    }
}
