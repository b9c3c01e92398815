/*
 * Acts as the single scene-wide hub for the game's UI. It finds canvases and widgets by GameObject
 * name, caches them, shows or hides them, and routes every active button, dropdown, toggle and
 * slider to ActionButton. Awake wires the control listeners and Start caches references before
 * SetInitialHiddenMenus deactivates most canvases. That order matters because GameObject.Find and
 * FindObjectsOfType only see active objects, so later lookups by name depend on the cache. Each
 * frame, Update either handles the login-screen keys or handles the inventory key, the pet
 * command, player-input blocking while menus are open and the kill-message queue. The end screen
 * plays as a chain of DOTween animations, each started from the previous one's OnComplete
 * callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIManager : MonoBehaviour
{
    
    /// <summary>
    /// "static" is accessible anywhere and there can only ever be one UIManager in the project
    /// </summary>
    public static UIManager Instance {get; private set;}

    public GameInstanceType GameInstanceType = GameInstanceType.Base;
    /// <summary>
    /// Awake fills this with the six gamepad button objects for the login and create-account
    /// fields, in a fixed index order: login username and password, then create-account username,
    /// email, mobile and password.
    /// </summary>
    [NonSerialized]
    public GameObject[] GamePadInputBlockers = new GameObject[6];
    /// <summary>
    /// Kill messages waiting to be shown; Update displays them one at a time, oldest first.
    /// </summary>
    public Queue<string> fanfairMessageQueue = new Queue<string>();
    
    [SerializeField] private OptionsCanvas optionsCanvas;
    private GameObject exitGameCanvas;
    private GameObject loginScreenCanvas;
    private GameObject escapeMenu;
    private GameObject instanceFinderCanvas;
    
    //Game Specific & Player Controlled UI Data
    public TMP_Text objectInteractMessage;
    public TMP_Text itemInteractMessage;
    [NonSerialized]
    public TMP_InputField ChatInputField;
    [NonSerialized]
    public GameObject Inventory;
    [NonSerialized]
    public GameObject OnScreenKeyboardGO;
    [NonSerialized]
    public TextMeshProUGUI ReloadIndicator;
    [NonSerialized]
    public TMP_InputField UserNameInputField;
    [NonSerialized]
    public TMP_InputField PasswordInputField;
    [NonSerialized]
    public GameObject LoginButton;
    [NonSerialized]
    public GameObject SetIPParent;
    [NonSerialized]
    public TMP_InputField IP_InputField;
    [NonSerialized]
    public string ipInputData = "";
    
    [NonSerialized] public GameObject BankVaultCanvas;

    [NonSerialized]
    public GameObject CharacterSelectCanvas;

    [NonSerialized]
    public GameObject CryptoWalletMenu;

    [NonSerialized]
    public GameObject CreateAccountMenu;
    [NonSerialized]
    public Button CreateAccountRegisterButton;

    public Action OnGameInstancePress;

    [NonSerialized]
    public Transform SoloInstanceParent;
    [NonSerialized]
    public Transform DuoInstanceParent;
    [NonSerialized]
    public Transform SquadInstanceParent;

    [NonSerialized]
    public UnderWaterTimer UnderWaterSystem;

    [NonSerialized]
    public TMP_Text LoginMessage;

    //HUD
    [NonSerialized]
    public TMP_Text clipCapacityText;

    [NonSerialized]
    public TMP_Text rocketCapacityText;

    [NonSerialized]
    public Image flameWeaponHud;

    [NonSerialized]
    public Image rocketWeaponHud;

    [NonSerialized]
    public Image ammoWeaponHud;

    //Voice Chat System
    [NonSerialized] 
    public GameObject VoiceChatTabMenu;
    [NonSerialized] 
    public Image SpeakingMicrophoneIcon;
    private readonly Color32 localMicOnColour = new Color32(35, 173, 93, 255);
    private readonly Color32 localMicOffColour = new Color32(183, 75, 68, 255);
    [SerializeField]
    private Sprite microphoneOn;
    [SerializeField]
    private Sprite microphoneOff;
    [NonSerialized]
    public bool IsInGameInstance;


    //Scoreboard
    [NonSerialized]
    public TMP_Text CollectedPriralixText;


    public WaveText waveTextController;

    [NonSerialized]
    public ForgeController ForgeController;
    [NonSerialized]
    public WeaponExchangeController WeaponExchangeController;
    [NonSerialized]
    public WeaponStatsManager WeaponStatsManager;
    [NonSerialized]
    public ChatBox ChatBox;
    [NonSerialized]
    public InGameStatsController InGameStatsController;

    /// <summary>
    /// Cached in Start; Update activates it and sets its text for each queued message.
    /// </summary>
    KillMessage fanfair_KillMessage;
    
    [Header("Victory Canvas Attributes")] 
    [SerializeField] private CanvasGroup backgroundCanvasGroup;
    public TextMeshProUGUI VictoryText;
    [SerializeField] private GameObject statsContainer;
    [SerializeField] private GameObject jackpotHeading;
    [SerializeField] private TextMeshProUGUI jackpotText;
    [SerializeField] private GameObject continueButton;
    [NonSerialized]
    public string victoryScreenAudioClip;
    [NonSerialized]
    public GameObject VictoryCanvas;
    
    public GameObject StatsCanvas { get; private set; }

    private GameObject tutorialCanvas;

    /// <summary>
    /// Maps a GameObject name to the object found for it. A name that was not found is stored as
    /// null and keeps returning null, because getInterface never looks it up again.
    /// </summary>
    private readonly Dictionary<string, UnityEngine.Object> interfaceCache = new();
    
    private CSVReader csvReader;
    /// <summary>
    /// Used to seed ipInputData in Awake and to reset it and the IP field in ResetIPToDefault.
    /// </summary>
    public static string defaultIP = "203.0.113.10";

    /// <summary>
    /// True while the login screen is up, and Update then runs only the login-screen key handling.
    /// displayLoginScreen sets it and closeLoginScreen clears it.
    /// </summary>
    public bool loginScreen = true;

    /// <summary>
    /// Holds the name last passed to showInterface. hideInterface resets it to "LoginScreen" when
    /// the create-account or exit canvas is hidden.
    /// </summary>
    [NonSerialized]
    public string MostRecentCanvasOpenedName = "LoginScreen";
    
    private bool toggleMobileMenu = false;

    private void Awake()
    {
        // Each assignment replaces the previous one, so the last UIManager to run Awake becomes
        // Instance.
        Instance = this;
        
        // These lookups run while the buttons are still active, since GameObject.Find skips
        // inactive objects; caching them here keeps them reachable by name after they are hidden.
        GamePadInputBlockers[0] = getInterface<GameObject>("usernameButton_ForGamepad");
        GamePadInputBlockers[1] = getInterface<GameObject>("passwordButton_ForGamepad");
        GamePadInputBlockers[2] = getInterface<GameObject>("CA_usernameButton_ForGamepad");
        GamePadInputBlockers[3] = getInterface<GameObject>("CA_emailButton_ForGamepad");
        GamePadInputBlockers[4] = getInterface<GameObject>("CA_mobileButton_ForGamepad");
        GamePadInputBlockers[5] = getInterface<GameObject>("CA_passwordButton_ForGamepad");

        csvReader = GetComponent<CSVReader>();
        // Seeding from defaultIP gives an IP even if the Set_IP menu is never used.
        ipInputData = defaultIP;
        
        // Runs in Awake, before Start hides the menus, so controls on canvases that start hidden
        // are still active and get their listeners.
        FindAllUIElements();
    }

    public void Start()
    {
        //grab a reference so it can be accessed easily
        getInterface<GameObject>("Crosshair");
        getInterface<GameObject>("ChatBox");
        getInterface<GameObject>("ScreenFlash");
        getInterface<GameObject>("WaveInfo");
        getInterface<GameObject>("DebugData");
        getInterface<GameObject>("QuickInventoryAccess");
        getInterface<GameObject>("PlayerCanvas");
        getInterface<GameObject>("RespawnWaitCanvas");
        getInterface<GameObject>("PaymentConfirmationCanvas");
        getInterface<GameObject>("OptionsCanvas");
        getInterface<GameObject>("PriralixGoCanvas");
        getInterface<GameObject>("PriralixFlipFountainCanvas");
        getInterface<GameObject>("ChallengeModeCanvas");

        // Each lookup below assumes the object exists; a missing name returns null and the
        // following GetComponent or transform call throws a NullReferenceException.
        BankVaultCanvas = getInterface<GameObject>("BankVaultCanvas");
        SetIPParent = getInterface<GameObject>("Set_IP");
        LoginButton = getInterface<GameObject>("loginButton_LoginScreen");
        OnScreenKeyboardGO = getInterface<GameObject>("OnScreenKeyboard");
        escapeMenu = getInterface<GameObject>("EscapeMenu");
        ReloadIndicator = getInterface<GameObject>("ReloadTextIndicator").GetComponent<TextMeshProUGUI>();
        Inventory = getInterface<GameObject>("Inventory");
        loginScreenCanvas = getInterface<GameObject>("LoginScreen");
        exitGameCanvas = getInterface<GameObject>("ExitGameCanvas");
        ChatInputField = getInterface<GameObject>("ChatBoxInputField").GetComponent<TMP_InputField>();
        UserNameInputField = getInterface<GameObject>("usernameInputField").GetComponent<TMP_InputField>();
        PasswordInputField = getInterface<GameObject>("passwordInputField").GetComponent<TMP_InputField>();
        IP_InputField = getInterface<GameObject>("IP_InputField").GetComponent<TMP_InputField>();
        CryptoWalletMenu = getInterface<GameObject>("CryptoWallet");
        CreateAccountMenu = getInterface<GameObject>("CreateAccountCanvas");
        CreateAccountRegisterButton = getInterface<GameObject>("CA_RegisterButton").GetComponent<Button>();
        SoloInstanceParent = getInterface<GameObject>("Solo_Instance_Contents").transform;
        DuoInstanceParent = getInterface<GameObject>("Duo_Instance_Contents").transform;
        SquadInstanceParent = getInterface<GameObject>("Squad_Instance_Contents").transform;
        CharacterSelectCanvas = getInterface<GameObject>("PreGameCanvas");
        instanceFinderCanvas = getInterface<GameObject>("InstanceFinderCanvas");
        VictoryCanvas = getInterface<GameObject>("VictoryOrDefeatCanvas");
        clipCapacityText = getInterface<GameObject>("TextCurrentAmmo_HUD").GetComponent<TMP_Text>();
        // These three use GameObject.Find directly, so their results are not added to
        // interfaceCache.
        flameWeaponHud = GameObject.Find("FlameWeapon_HUD").GetComponent<Image>();
        rocketWeaponHud = GameObject.Find("RocketLauncher_HUD").GetComponent<Image>();
        ammoWeaponHud =  GameObject.Find("CurrentWeapon_HUD").GetComponent<Image>();
        rocketCapacityText = getInterface<GameObject>("Rocket_CurrentAmmo_HUD").GetComponent<TMP_Text>();
        LoginMessage = getInterface<GameObject>("loginMessage").GetComponent<TMP_Text>();
        fanfair_KillMessage = getInterface<GameObject>("kill_message").GetComponent<KillMessage>();
        UnderWaterSystem = getInterface<GameObject>("UnderWaterTimer").GetComponent<UnderWaterTimer>();
        VoiceChatTabMenu = getInterface<GameObject>("VoiceMenuCanvas");
        SpeakingMicrophoneIcon = getInterface<GameObject>("LocalPlayerMicrophoneIcon").GetComponent<Image>();
        // Only the Image component is disabled; the icon's GameObject stays active.
        SpeakingMicrophoneIcon.enabled = false;
        CollectedPriralixText = getInterface<GameObject>("Collected_Priralix_Amount").GetComponent<TMP_Text>();
        ChatBox = getInterface<GameObject>("ChatBox").GetComponent<ChatBox>();
        waveTextController = getInterface<GameObject>("WaveCounter").GetComponent<WaveText>();
        StatsCanvas = getInterface<GameObject>("StatsCanvas");
        tutorialCanvas = getInterface<GameObject>("TutorialCanvas");
        InGameStatsController = getInterface<GameObject>("InGameStatsCanvas").GetComponent<InGameStatsController>();
        ForgeController = getInterface<GameObject>("ForgeCanvas").GetComponent<ForgeController>();
        WeaponExchangeController = getInterface<GameObject>("WeaponExchangeCanvas").GetComponent<WeaponExchangeController>();
        // The WeaponStatsManager sits on the first child of WeaponStatsCanvas, not on the canvas
        // itself.
        WeaponStatsManager = getInterface<GameObject>("WeaponStatsCanvas").transform.GetChild(0).GetComponent<WeaponStatsManager>();
        
        // Must run last: once these objects are deactivated, only the references cached above can
        // still reach them by name.
        SetInitialHiddenMenus();
    }

    /// <summary>
    /// Subscribes every control that is active at call time, because FindObjectsOfType skips
    /// inactive objects, so controls created or activated later get no listener. Buttons pass their
    /// GameObject name and the other controls pass the control itself.
    /// </summary>
    private void FindAllUIElements()
    {
        //Link values on Text to the On Click Event
        Button[] buttons = FindObjectsOfType<Button>();
        for (int i = 0; i < buttons.Length; i++)
        {
            // Copying into a local on each iteration gives each lambda its own control; capturing
            // buttons[i] directly would read the shared loop variable i only when the click fires.
            Button targetButton = buttons[i];
            targetButton.onClick.AddListener(() => ActionButton.ButtonPressed(targetButton.gameObject.name));
        }
        
        TMP_Dropdown[] dropdowns = FindObjectsOfType<TMP_Dropdown>();
        for (int i = 0; i < dropdowns.Length; i++)
        {
            TMP_Dropdown targetDropDown = dropdowns[i];
            targetDropDown.onValueChanged.AddListener(dropDownValue => ActionButton.DropdownValueChanged(targetDropDown));
        }

        Toggle[] toggles = FindObjectsOfType<Toggle>();
        for (int i = 0; i < toggles.Length; i++)
        {
            Toggle targetToggle = toggles[i];
            targetToggle.onValueChanged.AddListener(toggleValue => ActionButton.ToggleValueChanged(targetToggle));
        }
        
        Slider[] sliders = FindObjectsOfType<Slider>();
        for (int i = 0; i < sliders.Length; i++)
        {
            Slider targetSlider = sliders[i];
            targetSlider.onValueChanged.AddListener(sliderValue => ActionButton.SliderValueChanged(targetSlider));
        }
    }

    /// <summary>
    /// A method used on "Start" to hide interfaces which should be hidden by default in game.
    /// For example: pause menu and scoreboard only show when we need and activate them instead.
    /// </summary> 
    private void SetInitialHiddenMenus()
    {
        // Names not cached in Start, such as PriralixUI, are looked up now; one that cannot be
        // found is cached as null and hiding it does nothing.
        hideInterface("EscapeMenu");
        hideInterface("Crosshair");
        hideInterface("ChatBox");
        hideInterface("OptionsCanvas");
        hideInterface("ScreenFlash");
        hideInterface("CryptoWallet");
        hideInterface("WaveInfo");
        hideInterface("PriralixUI");
        hideInterface("Inventory");
        hideInterface("DebugData");
        hideInterface("QuickInventoryAccess");
        hideInterface("PlayerCanvas");
        hideInterface("VictoryOrDefeatCanvas");
        hideInterface("ExitGameCanvas");
        hideInterface("RespawnWaitCanvas");
        hideInterface("OnScreenKeyboard");
        hideInterface("CreateAccountCanvas");
        hideInterface("Set_IP");
        hideInterface("BankVaultCanvas");
        hideInterface("PreGameCanvas");
        hideInterface("InstanceFinderCanvas");
        hideInterface("PaymentConfirmationCanvas");
        hideInterface("UnderWaterTimer");
        hideInterface("VoiceMenuCanvas");
        hideInterface("PriralixGoCanvas");
        hideInterface("TutorialCanvas");
        hideInterface("StatsCanvas");
        hideInterface("InGameStatsCanvas");
        hideInterface("ForgeCanvas");
        hideInterface("WeaponExchangeCanvas");
        hideInterface("PriralixFlipFountainCanvas");
        hideInterface("ChallengeModeCanvas");
    }

    private void Update()
    {
        // On the login screen, player updates are blocked every frame and only Shift+F and the
        // pause key are handled; the return skips all gameplay input.
        if (loginScreen)
        {
            if (escapeMenu.activeInHierarchy)
            {
                hideInterface(escapeMenu.name);
            }

            Player.Instance.updatePlayer = false;
            HandleSetIPMenu();
            HandleQuitGame();

            return;
        }
        

        if (Player.Instance.GetInputHandler().InventoryKeyPressed)
        {
            // The flag is cleared as soon as it is read, so one press toggles the inventory at
            // most once and is dropped if a menu or the chat box is in use.
            Player.Instance.GetInputHandler().InventoryKeyPressed = false;
            if (!MenusAreOpen() && !ChatBox.UsingChatBox)
            {
                InventoryManager.Instance.ToggleInventory();
            }
        }

        if (Input.GetKeyDown(KeyCode.P) && !MenusAreOpen() && !ChatBox.UsingChatBox)
        {
            // The pet pickup request goes out through PacketManager's chat-message path as a slash
            // command.
            PacketManager.sendChatMessage("/pickuppet");
        }
        
        if (MenusAreOpen())
        {
            // This method only switches player updates off and never sets updatePlayer back to
            // true.
            Player.Instance.updatePlayer = false;
        }
        
        //Kill message
        if (fanfairMessageQueue.Count > 0 && !fanfair_KillMessage.gameObject.activeInHierarchy)
        {
            var message = fanfairMessageQueue.Dequeue();
            fanfair_KillMessage.gameObject.SetActive(true);
            fanfair_KillMessage.SetText(message);
        }
    }

    public bool MenusAreOpen()
    {
        // Most canvases are checked with activeSelf, but the four options sub-menus use
        // activeInHierarchy, so a sub-menu counts only while its parents are active too. Every
        // reference must have been found in Start, or this throws.
        if (escapeMenu.activeSelf ||
            optionsCanvas.GetGraphicsMenu().activeInHierarchy ||
            optionsCanvas.GetAudioMenu().activeInHierarchy ||
            optionsCanvas.GetGameplayMenu().activeInHierarchy ||
            optionsCanvas.GetControlsMenu().activeInHierarchy ||
            StatsCanvas.activeSelf || 
            CryptoWalletMenu.activeSelf ||
            CharacterSelectCanvas.activeSelf ||
            instanceFinderCanvas.activeSelf ||
            VictoryCanvas.activeSelf ||
            tutorialCanvas.activeSelf ||
            ForgeController.gameObject.activeSelf ||
            WeaponExchangeController.gameObject.activeSelf)
        {
            return true;
        }

        return false;
    }

    //Item sprite renderer
    public Sprite RenderItem(int item)
    {
        // -1 stands for no item and yields no sprite.
        if (item == -1) return null;

        // The item id maps directly to a resource path, so item 12 loads Sprites/ItemSprites/12. A
        // new Sprite covering the whole texture with a centred pivot is built on every call.
        var texture = OnDemandLoader.Load<Texture2D>($"Sprites/ItemSprites/{item}");
        var rect = new Rect(0, 0, texture.width, texture.height);
        var pivot = new Vector2(0.5f, 0.5f);
        return Sprite.Create(texture, rect, pivot);
    }

    /// <summary>
    /// Removed the on-screen keyboard toggle and instead used a method on the InputField's "GotSelected" to trigger the keyboard view.
    /// This can be much easier to adapt for UI controller (because there's a universal standard for Selected triggers)
    /// rather than button trigger inside the input
    /// </summary>
    /// <param name="clickedField"></param>
    public void AssignInputFieldsToOnScreenKeyboard(TMP_InputField clickedField)
    {
        showInterface("OnScreenKeyboard");
        OnScreenKeyboard.Instance.currentInputField = clickedField;
        
        // Every other content type clears the flag, so password masking never carries over from a
        // previously selected field.
        if (clickedField.contentType == TMP_InputField.ContentType.Password)
        {
            OnScreenKeyboard.Instance.isPassWordField = true;
        }
        else
        {
            OnScreenKeyboard.Instance.isPassWordField = false;
        }
    }

    //used to enable voice chat and run checks to see if the local player is in a game instance
    public bool InGameInstance(bool insideInstance)
    {
        // Stores the flag and returns the same value; HandleVoiceTabMenu reads it.
        IsInGameInstance = insideInstance;
        return IsInGameInstance;
    }

    //toggle visibility for voice chat tab menu outside gameplay
    public void HandleVoiceTabMenu(bool isInputPressed)
    {
        // The voice menu is unavailable outside an instance and in solo instances. Otherwise it is
        // shown while the input is true and hidden when it is false.
        if(!IsInGameInstance || Player.Instance.InSoloInstance)
        {
            return;
        }
        
        if (isInputPressed)
        {
            showInterface(VoiceChatTabMenu.name);
        }
        else
        {
            hideInterface(VoiceChatTabMenu.name);
        }
    }

    /// <summary>
    /// Used to set the local player's IP from the UI button.
    /// </summary>
    public void SetIPInputData()
    {
        // The text is stored as typed, with no checks; ResetIPToDefault restores defaultIP.
        ipInputData = IP_InputField.text;
        hideInterface(SetIPParent.name);
    }

    public bool IsGameLobbyCanvasesActive()
    {
        return  instanceFinderCanvas.activeInHierarchy || CharacterSelectCanvas.activeInHierarchy;
    }
    

    /// <summary>
    /// Handles the key the player wants to set to open the quit menu
    /// </summary>
    private void HandleQuitGame()
    {
        if (Player.Instance.GetInputHandler().PauseKeyPressed)
        {
            // Clearing the flag makes one press toggle the exit canvas once. SetActive is called
            // directly rather than through hideInterface, so closing it this way leaves
            // MostRecentCanvasOpenedName unchanged.
            Player.Instance.GetInputHandler().PauseKeyPressed = false;
            exitGameCanvas.SetActive(!exitGameCanvas.activeSelf);
        }
    }

    /// <summary>
    /// Handles the key the player wants to set to open the Set_IP menu (Login) Only.
    /// </summary>
    private void HandleSetIPMenu()
    {
        // Left Shift must be held while F goes down in this frame; each such press flips Set_IP
        // between shown and hidden.
        if (Input.GetKey(KeyCode.LeftShift) && Input.GetKeyDown(KeyCode.F))
        {
            if (SetIPParent.activeInHierarchy)
            {
                hideInterface(SetIPParent.name);
            }
            else
            {
                showInterface(SetIPParent.name);
            }
        }
    }

    public void CloseForge()
    {
        hideInterface(ForgeController.gameObject.name);
        // This hides the child that holds the WeaponStatsManager, not WeaponStatsCanvas itself.
        hideInterface(WeaponStatsManager.gameObject.name);
        Player.Instance.UpdatePlayerOnMenuClose();
    }

    public void CloseWeaponExchange()
    {
        hideInterface(WeaponExchangeController.gameObject.name);
        Player.Instance.UpdatePlayerOnMenuClose();
    }

    //Used by the exit button on the bank vault to reset the UI and turn off the bank vaults UI Canvas
    public void ResetDefaultCanvasesOnVaultClose()
    {
        // Reverses DisablePlayerCanvasesOnBankVaultOpen, also hides the inventory, then sends the
        // /closeVault chat command.
        hideInterface(Inventory.name);
        hideInterface(BankVaultCanvas.name);
        showInterface("PlayerCanvas");
        showInterface("ChatBox");
        Player.Instance.UpdatePlayerOnMenuClose();
        PacketManager.sendChatMessage("/closeVault");
    }

    /// <summary>
    /// Returns all the data from the "loadFile" stored here and does not need to use multiple "ResourceLoad" instances across the game
    /// </summary>
    public CSVReader GetCSVReader()
    {
        return csvReader;
    }

    public void DisablePlayerCanvasesOnBankVaultOpen()
    {
        // ResetDefaultCanvasesOnVaultClose shows these two canvases again.
        hideInterface("PlayerCanvas");
        hideInterface("ChatBox");
    }

    public void DeleteGameRoomButtons()
    {
        //clean up, make sure the room is empty if we need to remove all ids and their actors.
        if (DuoInstanceParent.childCount != 0)
        {
            foreach (Transform child in DuoInstanceParent)
            {
                // The first child of each parent is kept, so with four children three are
                // destroyed. Destroy takes effect at the end of the frame, so GetChild(0) stays
                // the same while the loop walks the live Transform.
                if(child == DuoInstanceParent.GetChild(0)) continue;
                Destroy(child.gameObject);
            }
        }

        if (SquadInstanceParent.childCount != 0)
        {
            foreach (Transform child in SquadInstanceParent)
            {
                if(child == SquadInstanceParent.GetChild(0)) continue;
                Destroy(child.gameObject);
            }
        }
    }

    public void ResetIPToDefault()
    {
        // The chained assignment puts defaultIP into both the stored value and the visible field.
        IP_InputField.text = ipInputData = defaultIP;
        hideInterface(SetIPParent.name);
    }

    public void SetUIForJoiningLobby()
    {
        waveTextController.ResetWaveText();
    }

    public void ShowEndScreen()
    {
        // The whole sequence is first reset to hidden, so every call starts from the same state.
        // The background then fades in over 2.25 s, followed by the jackpot heading, the stats
        // container and the continue button.
        hideInterface(Inventory.name);
        //reset everything
        backgroundCanvasGroup.alpha = 0.0f;

        statsContainer.transform.localScale = new Vector3(0.75f, 0f, 0.75f);
        continueButton.transform.localScale = Vector3.zero;
        jackpotHeading.transform.localScale = Vector3.zero;
        backgroundCanvasGroup.alpha = 0.0f;

        // SetUpdate(true) makes the tween use unscaled time, so it plays even when Time.timeScale
        // is zero.
        backgroundCanvasGroup.DOFade(1.0f, 2.25f).SetEase(Ease.InSine).SetUpdate(true).OnComplete(() =>
        {
            TweenJackpotContainer();
        });
        // The audio runs in parallel with the fade, starting 0.75 s in.
        StartCoroutine(DelayVictoryAudio());
    }

    private IEnumerator DelayVictoryAudio()
    {
        // WaitForSeconds counts scaled time, unlike the tweens.
        yield return new WaitForSeconds(0.75f);
        AudioManager.Instance.playSound(victoryScreenAudioClip, 1.0f);
    }

    private void TweenJackpotContainer()
    {
        jackpotHeading.transform.localScale = Vector3.zero;
        // Ease.OutBack overshoots full size slightly before settling, giving a pop-in effect.
        jackpotHeading.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack).SetUpdate(true).OnComplete(() =>
        {
            TweenEndScreen();
        });
    }
    
    private void TweenEndScreen()
    {
        // The container grows only along Y, from 0 to 0.75 over 0.35 s.
        statsContainer.transform.localScale = new Vector3(0.75f, 0, 1f);
        statsContainer.transform.DOScaleY(0.75f, 0.35f).SetEase(Ease.OutBack).SetUpdate(true).OnComplete(() =>
        {
            TweenVictoryContinueButton();
        });
        // Resets the wave text while the stats animate in.
        SetUIForJoiningLobby();
    }

    private void TweenVictoryContinueButton()
    {
        continueButton.transform.localScale = Vector3.zero;
        continueButton.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack).SetUpdate(true);
    }

    public void showInterface(string name)
    {
        // The null-conditional turns a missing name into a no-op, but MostRecentCanvasOpenedName
        // is still set to that name.
        getInterface<GameObject>(name)?.SetActive(true);

        MostRecentCanvasOpenedName = name;
    }

    public void hideInterface(string name)
    {
        if(name == "CreateAccountCanvas" || name == "ExitGameCanvas")
        {
            //Using this as a transition for the Quit Screen and Create New Account screen
            MostRecentCanvasOpenedName = "LoginScreen";
        }
        
        // Hiding goes through the same cache, so an object hidden here stays reachable by name
        // later.
        getInterface<GameObject>(name)?.SetActive(false);
    }
    
    public void displayLoginScreen()
    {
        // This relies on the reference cached in Start: after closeLoginScreen deactivates
        // LoginScreen, GameObject.Find could no longer find it.
        getInterface<GameObject>("LoginScreen").SetActive(true);
        loginScreen = true;

        Player.Instance.updatePlayer = false;
        //Unlock cursor and make it visible
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
        hideInterface("PaymentConfirmationCanvas");
        hideInterface("WeaponExchangeCanvas");
        hideInterface("ForgeCanvas");
        hideInterface("Inventory");
    }

    public static int Repeat(int value, int max)
    {
        // Wraps any value into 0 to max-1 for a positive max, negatives included: Repeat(-1, 5) =
        // ((-1 % 5) + 5) % 5 = 4, and Repeat(7, 5) = 2. A max of zero throws
        // DivideByZeroException.
        return ((value % max) + max) % max;
    }

    public void closeLoginScreen()
    {
        getInterface<GameObject>("LoginScreen").SetActive(false);
        Client.Instance.mainPlayer.SetActive(true);
        
        //Lock cursor and make it invisible
        Cursor.lockState = CursorLockMode.Locked;
        // Setting this to false lets Update run the gameplay branch from the next frame on.
        loginScreen = false;
        Cursor.visible = false;

        showInterface("Crosshair");
        showInterface("WaveInfo");
        showInterface("ChatBox");
        showInterface("QuickInventoryAccess");
        showInterface("PlayerCanvas");
        hideInterface("EscapeMenu");
        
        InventoryManager.Instance.hideInventory();
    }

    /// <summary>
    /// Look up UI Game Object names and store them into a dictionary so that they now can simply be collected
    /// through this method instead of a 'GameObject.Find' call.
    /// 
    /// It is recommended to still use a production variable for getting UI Objects instead of through this method!!
    /// </summary>
    /// <param name="name">the name of the UI Game Object</param>
    /// <typeparam name="T">The type of UI Game Object</typeparam>
    /// <returns></returns>
    public T getInterface<T>(string name) where T : UnityEngine.Object
    {
        // Each name is looked up once. The first call runs GameObject.Find, which only sees active
        // objects, and stores the result even when it is null; later calls return the stored
        // value.
        if (!interfaceCache.ContainsKey(name))
        {
            interfaceCache[name] = GameObject.Find(name);
        }

        // The stored value is a GameObject, so asking for any other T throws InvalidCastException
        // unless the value is null.
        return (T) interfaceCache[name];
    }
}
