/*
 * Switches the controls screen between keyboard and controller tabs, and picks the gamepad keybind
 * image for the type of controller.
 */
using UnityEngine;
using UnityEngine.UI;

public class ControlsMenu : MonoBehaviour
{
    [SerializeField] private ControlsButtons keyboardButton;
    [SerializeField] private ControlsButtons controllerButton;
    
    [Space]
    [SerializeField] private GameObject keyboardSettings;
    [SerializeField] private GameObject controllerSettings;

    [Space]
    [SerializeField] private Image gamepadKeybindsImage;
    [SerializeField] private Sprite xboxKeybindsSprite;
    [SerializeField] private Sprite playstationKeybindsSprite;

    
    private void OnEnable() {
        // On enable, resets to the keyboard tab unless the login screen is active.
        if (!UIManager.Instance.getInterface<GameObject>("LoginScreen").activeInHierarchy)
        {
            SetInitialState();
        }
    }

    private void Awake()
    {
        keyboardButton.GetButton().onClick.AddListener(OnKeyboardButton);
        controllerButton.GetButton().onClick.AddListener(OnControllerButton);
        // Starts with the Xbox image until Update sees a gamepad in use.
        gamepadKeybindsImage.sprite = xboxKeybindsSprite;
    }

    private void SetInitialState()
    {
        keyboardButton.SetState(false, keyboardSettings);
        controllerButton.SetState(true, controllerSettings);
    }

    void Update()
    {
        var inputHandler = Player.Instance.GetInputHandler();
        // The image changes only while a gamepad is in use; otherwise it keeps the last one
        // chosen.
        if(inputHandler.UsingGamePad)
        {
            if(inputHandler.IsXboxController) {
                gamepadKeybindsImage.sprite = xboxKeybindsSprite;
            }
            else {
                 gamepadKeybindsImage.sprite = playstationKeybindsSprite;
            }
        }
    }

    #region Button Events
    /// <summary>
    /// Sets the keyboard tab to selected and the controller tab to unselected, the same state
    /// SetInitialState sets.
    /// </summary>
    private void OnKeyboardButton()
    {
        keyboardButton.SetState(false, keyboardSettings);
        controllerButton.SetState(true, controllerSettings);
    }

    private void OnControllerButton()
    {
        keyboardButton.SetState(true, keyboardSettings);
        controllerButton.SetState(false, controllerSettings);
    }

    #endregion

}
