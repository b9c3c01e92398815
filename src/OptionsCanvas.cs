/*
 * Tabbed options menu with graphics, audio, gameplay and controls sections. Awake hooks each tab's
 * button to a handler. Every handler sets the header text and calls SetState on all four
 * OptionsButtons, passing false only for the chosen one, so that tab's menu is shown and the other
 * three are hidden. OnEnable reopens on the Graphics tab unless the LoginScreen interface is
 * active, in which case the previous tab state is kept. The Get...Menu methods hand the menu
 * objects to other code.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class OptionsCanvas : MonoBehaviour
{
    [SerializeField]
    private TMP_Text optionsHeaderText;

    [SerializeField]
    private OptionsButton graphicsButton;
    [SerializeField]
    private OptionsButton audioButton;
    [SerializeField]
    private OptionsButton gameplayButton;
    [SerializeField]
    private OptionsButton controlsButton;

    [Space(20)]
    [SerializeField]
    private GameObject graphicsMenu;
    [SerializeField]
    private GameObject audioMenu;
    [SerializeField]
    private GameObject gameplayMenu;
    [SerializeField]
    private GameObject controlsMenu;

    private void Awake()
    {
        // Listeners are added here once, since Awake runs once per object. Adding them in OnEnable
        // would stack a duplicate listener on every reopen.
        InitializeButtonEvents();
    }

    private void OnEnable()
    {
        if (!UIManager.Instance.getInterface<GameObject>("LoginScreen").activeInHierarchy)
            SetInitialState();
    }

    /// <summary>
    /// Matches OnGraphicsButton, so changing the default tab means changing both.
    /// </summary>
    private void SetInitialState()
    {
        optionsHeaderText.SetText("Graphics");
        graphicsButton.SetState(false, graphicsMenu);
        audioButton.SetState(true, audioMenu);
        gameplayButton.SetState(true, gameplayMenu);
        controlsButton.SetState(true, controlsMenu);
    }

    private void InitializeButtonEvents()
    {
        graphicsButton.GetButton().onClick.AddListener(OnGraphicsButton);
        audioButton.GetButton().onClick.AddListener(OnAudioButton);
        gameplayButton.GetButton().onClick.AddListener(OnGameplayButton);
        controlsButton.GetButton().onClick.AddListener(OnControlsButton);
    }

    /// <summary>
    /// Example: after a Graphics click, graphicsButton gets false (selected, menu shown) and the
    /// other three get true (menus hidden).
    /// </summary>
    private void OnGraphicsButton()
    {
        optionsHeaderText.SetText("Graphics");
        graphicsButton.SetState(false, graphicsMenu);
        audioButton.SetState(true, audioMenu);
        gameplayButton.SetState(true, gameplayMenu);
        controlsButton.SetState(true, controlsMenu);
    }

    private void OnAudioButton()
    {
        optionsHeaderText.SetText("Audio");
        graphicsButton.SetState(true, graphicsMenu);
        audioButton.SetState(false, audioMenu);
        gameplayButton.SetState(true, gameplayMenu);
        controlsButton.SetState(true, controlsMenu);
    }

    private void OnGameplayButton()
    {
        optionsHeaderText.SetText("Gameplay");
        graphicsButton.SetState(true, graphicsMenu);
        audioButton.SetState(true, audioMenu);
        gameplayButton.SetState(false, gameplayMenu);
        controlsButton.SetState(true, controlsMenu);
    }

    private void OnControlsButton()
    {
        optionsHeaderText.SetText("Controls");
        graphicsButton.SetState(true, graphicsMenu);
        audioButton.SetState(true, audioMenu);
        gameplayButton.SetState(true, gameplayMenu);
        controlsButton.SetState(false, controlsMenu);
    }

    public GameObject GetGraphicsMenu()
    {
        return graphicsMenu;
    }

    public GameObject GetAudioMenu()
    {
        return audioMenu;
    }

    public GameObject GetGameplayMenu()
    {
        return gameplayMenu;
    }

    public GameObject GetControlsMenu()
    {
        return controlsMenu;
    }
}
