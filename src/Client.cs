/*
 * Bootstraps the game client, then runs the network loop that drives most of the game's UI and
 * world state. Awake loads the selected map scene additively and spawns the UI. Start adds the
 * NPC, player and ground item managers to this object, creates the local player and shows the
 * login screen. Each Update pumps the socket and reassembles at most one length-prefixed packet,
 * which processPacket decodes into typed messages and hands to the managers, singletons and UI.
 * Update also reacts to a dropped connection and runs the chat key. The login and logout paths
 * update the static LocalPlayerLoggedIn flag, and the reconnect coroutine watches it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.SceneManagement;
using UnityEngine.VFX;
using System.Net.NetworkInformation;
using TMPro;
using UnityEngine.UI;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using EZCameraShake;
using System.Linq;

public class Client : MonoBehaviour
{
    struct GroundItemState
    {
        public int Id;
        public Vector2Int Position;
    }

    /// <summary>
    /// Both managers are added as components in Start, so they are null until Start has run. Packet
    /// cases that use them may rely on that.
    /// </summary>
    private NPCManager npcManager;
    private PlayerManager playerManager;

    #region noclip

    [SerializeField]
    private Camera noClipCameraPrefab;
    /// <summary>
    /// Holds the free camera spawned by a NoClip message, so that a later NoClip-off message can
    /// destroy it.
    /// </summary>
    private Camera currentNoClipCam;
    /// <summary>
    /// Set true only by a successful login response and set false by Onlogout. PushOutStream keeps
    /// resending the login request while this is false.
    /// </summary>
    public static bool LocalPlayerLoggedIn = false;
    public static bool NoClipped = false;

    #endregion

    #region MapPreload

    /// <summary>
    /// Filled in Start from every terrain active at that moment, so terrains loaded later are not
    /// included.
    /// </summary>
    public Terrain[] activeTerrains;
    [SerializeField, NaughtyAttributes.Required]
    private GameObject UIObjects;
    public GameObject PostProcessingObject;
    public Volume PostProcessingMain;
    public Volume PostProcessingMashroom;
    public Material SkyMain;
    public Material SkyMashroom;

    /// <summary>
    /// Only SiegeWorldsMap is tested in Awake. Any other value loads the scene named "World".
    /// </summary>
    public enum MAPS
    {
        SiegeWorldsMap,
        StarBlindWave,
    }

    [NaughtyAttributes.BoxGroup("Select the map you would like to load into.")]
    public MAPS MapSelection;

    [NaughtyAttributes.BoxGroup("Select the map you would like to load into.")]
    [SerializeField]
    private Sprite siegeWorldsMapIcon;

    [SerializeField]
    private List<Sprite> MapIcons;

    [SerializeField]
    private List<string> MapNames;

    private GameObject PortalVFX_Object;

    #endregion

    #region DrawDistance

    /// <summary>
    /// World-space height of the water surface. CheckIfPlayerIsUnderWater compares the camera's y
    /// against it.
    /// </summary>
    public const float WATER_HEIGHT = 22f;
    public const float MAX_WATER_DEPTH = 12.2f;

    #endregion

    #region URP

    [SerializeField]
    ForwardRendererData urpData;

    /// <summary>
    /// Renderer feature index 0 of the forward renderer acts as the underwater pass. Reading the
    /// property returns whether that feature is active.
    /// </summary>
    public bool UnderWaterEffectEnabled
    {
        get
        {
            return urpData.rendererFeatures[0].isActive;
        }
        set
        {
            // Both mixer parameters are set to 0 when enabled and -80 when disabled. On a decibel
            // scale, -80 effectively silences the distortion and low-pass effects.
            SettingsMenu.Instance.sfxMixer.SetFloat("Distortion", value ? 0 : -80);
            SettingsMenu.Instance.sfxMixer.SetFloat("LowPass", value ? 0 : -80);
            urpData.rendererFeatures[0].SetActive(value);
            // Marks the renderer data as changed so the pipeline picks up the toggled feature.
            urpData.SetDirty();
        }
    }
    /// <summary>
    /// Toggles the same renderer feature as UnderWaterEffectEnabled but leaves the audio mixer
    /// alone.
    /// </summary>
    public void ToggleBlit(bool isOn)
    {
        urpData.rendererFeatures[0].SetActive(isOn);
        urpData.SetDirty();
    }

    private void OnDestroy()
    {
    }

    #endregion

    #region NetworkVariables
    /// <summary>
    /// Credentials and server address are kept here so dropClient and PushOutStream can resend the
    /// login request without user input.
    /// </summary>
    [NonSerialized]
    public string myUsername;
    [NonSerialized]
    public string myPassword;
    [NonSerialized]
    public string myServerIp;

    List<string> playerNamesInInstance = new List<string>();
    [NonSerialized]
    public List<FractionalCryptoDrop> DroppedCryptoInInstance = new List<FractionalCryptoDrop>();

    /// <summary>
    /// Type of the most recently handled message. Each case writes it after its fields are read.
    /// </summary>
    private int lastPacketId = -1;
    /// <summary>
    /// Payload length of the packet being assembled, or -1 while the 4-byte size header has not yet
    /// been read. It persists across frames, so a packet whose payload arrives late is finished on
    /// a later Update.
    /// </summary>
    private int pktSize = -1;

    #endregion

    #region Colors
    [NonSerialized]
    public Color32 SelectablesColor = new Color32(255, 18, 0, 255);
    [NonSerialized]
    public int bloodID = Shader.PropertyToID("BloodColour");
    [NonSerialized]
    public Vector4 RedBloodColour = new Vector4(0.75f, 0, 0, 1);
    [NonSerialized]
    public Vector4 GreenBloodColour = new Vector4(0.14f, 1.427f, 0, 1);
    [NonSerialized]
    public Vector4 BrownBloodColour = new Vector4(0.07f, 0.01f, 0, 1);
    [NonSerialized]
    public Vector4 GreyBloodColour = new Vector4(0.19f, 0.19f, 0.19f, 1);
    /// <summary>
    /// Multiplies the blood colour before it goes to the VFX. For example, red (0.75,0,0,1) becomes
    /// (2.625,0,0,3.5).
    /// </summary>
    [NonSerialized]
    public float colourIntensityModifier = 3.5f;
    #endregion

    [NonSerialized]
    public GameObject mainPlayer;

    [NonSerialized]
    public int playerId;
    [NonSerialized]
    public int playerRights;

    /// <summary>
    /// Reused buffers for the UpdateInventory message, which always carries exactly 24 ids and 24
    /// amounts.
    /// </summary>
    private static int[] inventoryIDs = new int[24];
    private static int[] inventoryAmounts = new int[24];
    /// <summary>
    /// Six equipment slots, overwritten by every AppearanceUpdate whichever player it concerns.
    /// </summary>
    public static int[] equiptmentIDs = new int[6];


    public static bool AllowNPCGizmos = true;

    /// <summary>
    /// Assigned in Awake, so the most recently awakened Client becomes the instance.
    /// </summary>
    public static Client Instance { get; private set; }

    /// <summary>
    /// Runs before Start, so Instance and the UI objects exist before Start calls
    /// UIManager.Instance.
    /// </summary>
    private void Awake()
    {
        Instance = this;
        Instantiate(UIObjects);
        var sceneName = "World";
        // The default scene name is "World". Only the SiegeWorldsMap selection switches it.
        if (MapSelection == MAPS.SiegeWorldsMap)
        {
            sceneName = "SiegeWorldsMap";
        }

        // The additive load is skipped when the scene is already open, which avoids a second copy
        // of the map.
        if (!SceneManager.GetSceneByName(sceneName).isLoaded)
        {
            SceneManager.LoadScene(sceneName, LoadSceneMode.Additive);
        }
    }
    /// <summary>
    /// The managers are added before CreatePlayer, and the socket is created after the login screen
    /// is shown. The first Update then finds GISocket.Instance and the managers in place.
    /// </summary>
    private void Start()
    {
        npcManager = gameObject.AddComponent<NPCManager>();
        playerManager = gameObject.AddComponent<PlayerManager>();
        gameObject.AddComponent<GroundItemManager>();

        // The id -1 marks the local player. CreatePlayer wires the post-processing volumes and
        // skies only for that id, and AppearanceUpdate treats -1 as the local player.
        mainPlayer = CreatePlayer(-1, "mainPlayer");
        mainPlayer.SetActive(true);
        UIManager.Instance.displayLoginScreen();
        new GISocket(false);
        PortalVFX_Object = GameObject.Find("Portal_VFX");
        activeTerrains = Terrain.activeTerrains;
    }

    /// <summary>
    /// Fills the map label and icon with the fixed default map. The overload below takes any name
    /// and sprite.
    /// </summary>
    public void SetMapNameAndImage(TMP_Text mapNameText, Image image)
    {
        mapNameText.text = "Siege Worlds";
        image.sprite = siegeWorldsMapIcon;
    }
    public void SetMapNameAndImage(TMP_Text mapNameText, Image image, string mapname, Sprite mapimage)
    {
        mapNameText.text = mapname;
        image.sprite = mapimage;
    }

    /// <summary>
    /// The socket is updated before parsePacket, so bytes received this frame can be decoded in the
    /// same frame. Only one packet is decoded per call.
    /// </summary>
    private void Update()
    {
        GISocket.Instance.Update();
        parsePacket();

        // A closed socket while the login screen is not up means the session ended unexpectedly.
        // The client returns to the login screen, frees the cursor and runs the logout steps.
        if (GISocket.Instance.isClosed() == true && UIManager.Instance.loginScreen == false)
        {
            UIManager.Instance.displayLoginScreen();
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;
            Onlogout();
        }

        // On a gamepad, chat counts as active only while the on-screen keyboard is open. Closing
        // the keyboard drops the chat state.
        if (Player.Instance.GetInputHandler().UsingGamePad)
        {
            if (!UIManager.Instance.OnScreenKeyboardGO.activeInHierarchy)
            {
                UIManager.Instance.ChatBox.UsingChatBox = false;
            }
        }

        if (Player.Instance.GetInputHandler().ChatKeyPressed)
        {
            // The key flag is cleared as soon as it is read, so one press is handled once even if
            // the branch below does nothing.
            Player.Instance.GetInputHandler().ChatKeyPressed = false;
            // Chat does not toggle while the login screen or the inventory is showing.
            if (UIManager.Instance.loginScreen == false && UIManager.Instance.Inventory.activeSelf == false)
            {
                if (Player.Instance.GetInputHandler().UsingGamePad)
                {
                    HandleOnScreenKeyboardChatting();
                }
                // The first press opens chat by selecting the input field. The next press closes
                // it and sends the text.
                if (UIManager.Instance.ChatBox.UsingChatBox == false)
                {
                    if (!Player.Instance.GetInputHandler().UsingGamePad)
                    {
                        UIManager.Instance.ChatInputField.interactable = true;
                    }
                    UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(UIManager.Instance.ChatInputField.gameObject, null);
                    UIManager.Instance.ChatBox.UsingChatBox = true;
                }
                else
                {
                    UIManager.Instance.ChatBox.UsingChatBox = false;
                    // Only non-empty text shorter than 250 characters is sent. With a gamepad, the
                    // keyboard is closed on this path instead of sending the message.
                    if (UIManager.Instance.ChatInputField.text != "" && UIManager.Instance.ChatInputField.text.Length < 250)
                    {
                        if (Player.Instance.GetInputHandler().UsingGamePad)
                        {
                            StartCoroutine(OnScreenKeyboard.Instance.CloseKeyboardRoutine());
                            UIManager.Instance.ChatBox.UsingChatBox = false;
                        }
                        else
                        {
                            PacketManager.sendChatMessage(UIManager.Instance.ChatInputField.text);
                        }
                    }
                    // The field is cleared and locked in every case, including when the text was
                    // empty or too long.
                    UIManager.Instance.ChatInputField.text = "";
                    UIManager.Instance.ChatInputField.interactable = false;
                }
            }
        }
    }

    /// <summary>
    /// Toggles the on-screen keyboard and points it at the chat field. It also tells the keyboard
    /// whether that field hides its content as a password.
    /// </summary>
    private void HandleOnScreenKeyboardChatting()
    {
        if (UIManager.Instance.OnScreenKeyboardGO.activeInHierarchy)
        {
            StartCoroutine(OnScreenKeyboard.Instance.CloseKeyboardRoutine());
        }
        else
        {
            UIManager.Instance.showInterface("OnScreenKeyboard");
        }
        OnScreenKeyboard.Instance.currentInputField = UIManager.Instance.ChatInputField;
        OnScreenKeyboard.Instance.isPassWordField = UIManager.Instance.ChatInputField.contentType == TMP_InputField.ContentType.Password;
    }

    bool playerRendererDisabled;
    /// <summary>
    /// Pressing H toggles the player canvas, chat box and quick inventory, and switches the player
    /// model to shadow-only rendering. The key is ignored while the chat field is interactable, so
    /// typing an H does not hide the HUD.
    /// </summary>
    private void EditorToggleHideHUD()
    {
        if (Input.GetKeyDown(KeyCode.H))
        {
            if (UIManager.Instance.ChatInputField.interactable == false)
            {
                var playerCanvas = UIManager.Instance.getInterface<GameObject>("PlayerCanvas");
                var chatBoxCanvas = UIManager.Instance.getInterface<GameObject>("ChatBox");
                var quickInventory = UIManager.Instance.getInterface<GameObject>("QuickInventoryAccess");

                playerCanvas.SetActive(!playerCanvas.activeSelf);
                chatBoxCanvas.SetActive(!chatBoxCanvas.activeSelf);
                quickInventory.SetActive(!quickInventory.activeSelf);

                // The flag tracks the rendering mode so that each press flips it back.
                playerRendererDisabled = !playerRendererDisabled;
                Player.Instance.OnlyCastPlayerShadows(playerRendererDisabled, "PlayerUI");
            }
        }
    }

    public NPCManager GetNPCManager()
    {
        return npcManager;
    }

    /// <summary>
    /// Reads one frame from the socket. Each frame starts with a 4-byte big-endian length that
    /// counts the header itself. The method returns true only when a whole packet was read and
    /// processed this call.
    /// </summary>
    private bool parsePacket()
    {
        if (GISocket.Instance == null)
            return false;
        if (GISocket.Instance.isClosed() == true)
            return false;

        try
        {
            GISocket stream = GISocket.Instance;
            int available = stream.available();
            // Nothing is buffered, so the header and payload state carry over unchanged to the
            // next frame.
            if (available == 0)
            {
                return false;
            }

            // The header is read only once per packet. When pktSize is already set, a previous
            // frame read the header and is waiting for the payload.
            if (pktSize == -1)
            {
                if (available >= 4)
                {
                    byte[] sizeBytes = new byte[4];
                    stream.readInputStream(ref sizeBytes, 4);
                    // Big-endian decode with the header length removed. For example, bytes 00 00
                    // 00 0C give 12, so 8 payload bytes follow.
                    pktSize = ((sizeBytes[0] & 0xff) << 24) | ((sizeBytes[1] & 0xff) << 16) | ((sizeBytes[2] & 0xff) << 8) | (sizeBytes[3] & 0xff);
                    pktSize -= 4;
                    // The available count is reduced so the payload check below uses only the
                    // bytes left after the header.
                    available -= 4;
                }
                else
                {
                    return false;
                }
            }

            if (pktSize > 0)
            {

                // An incomplete payload is left in the stream. pktSize stays set, and the next
                // call tries again without rereading the header.
                if (available >= pktSize)
                {
                    byte[] data = new byte[pktSize];
                    stream.readInputStream(ref data, pktSize);
                    // Reset before processing, so the next call starts with a fresh header even if
                    // processPacket throws.
                    pktSize = -1;
                    Packet packet = new Packet(data);
                    processPacket(packet);
                    return true;
                }
                return false;
            }

            // A header value of 4 or less leaves no payload. The state resets and the next call
            // reads a new header.
            pktSize = -1;

        }
        catch (Exception e)
        {
            // On any read or processing error, the pending input is flushed so the next call
            // starts on a fresh header. The exception is only logged.
            GISocket.Instance.flush();
            Debug.LogException(e);
        }

        return false;

    }

    /// <summary>
    /// Reconnects to the stored server address and resends the stored credentials in that order,
    /// because the login request needs an open socket.
    /// </summary>
    private void dropClient()
    {
        Debug.Log("Connection Lost... Attempting to reestablish.");
        GISocket.Instance.connect(myServerIp);
        PacketManager.sendLoginRequest(myUsername, myPassword);
    }

    /// <summary>
    /// One packet can hold several messages. Each case must read exactly the fields written for its
    /// type in the same order, or every later message in the packet is decoded from the wrong
    /// offset.
    /// </summary>
    public void processPacket(Packet p)
    {
        while (p.hasNext())
        {
            int packetType = p.getType();

            switch (packetType)
            {
                case MessageID.Login: //loginresponse
                    {
                        Debug.Log("login response");
                        // The response code, player id and rights are read before anything else,
                        // whatever the outcome of the login.
                        int LoginResponse = p.readByte();
                        playerId = p.readShort();
                        playerRights = p.readInt();

                        var passwordInputField = GameObject.Find("passwordInputField").GetComponent<TMP_InputField>();
                        var usernameInputField = GameObject.Find("usernameInputField").GetComponent<TMP_InputField>();

                        UIManager.Instance.hideInterface("EndOfGameCanvas");

                        // Code 0 is success. Codes 1 to 4 show specific messages, and any other
                        // value shows a generic connection error.
                        if (LoginResponse == 0)
                        {
                            // The stored fields are cleared unless the matching remember
                            // preference is set.
                            if (PlayerPreferences.GetRememberUsername() == 0)
                                usernameInputField.text = "";
                            if (PlayerPreferences.GetRememberPassword() == 0)
                                passwordInputField.text = "";
                            UIManager.Instance.closeLoginScreen();
                            UIManager.Instance.hideInterface("LoginScreen");
                            Player.Instance.updatePlayer = true;
                            UIManager.Instance.ChatBox.UsingChatBox = false;
                            AudioManager.Instance.playSong("BackgroundSound_Ambient", true);

                            // Setting this flag ends the PushOutStream resend loop.
                            LocalPlayerLoggedIn = true;
                            onLogin();
                        }
                        else if (LoginResponse == 1)
                        {
                            UIManager.Instance.LoginMessage.text = "Invalid Username or Password.";
                        }
                        else if (LoginResponse == 2)
                        {
                            UIManager.Instance.LoginMessage.text = "Siege Worlds has been updated. Please check for available Updates.";
                            // Besides the message, code 2 opens a download page in the browser.
                            Application.OpenURL("https://www.game-client.example/download.php");
                        }
                        else if (LoginResponse == 3)
                        {
                            UIManager.Instance.LoginMessage.text = "Account is already logged in.";
                        }
                        else if (LoginResponse == 4)
                        {
                            UIManager.Instance.LoginMessage.text = "You are banned from siege worlds.";
                        }
                        else
                        {
                            UIManager.Instance.LoginMessage.text = "Error connecting to server.";
                        }
                        lastPacketId = MessageID.Login;
                    }
                    break;
                case MessageID.NPCUpdate: //Entity Update
                    {
                        int npcId = p.readShort();
                        int flags = p.readInt();
                        int npcType = p.readByte();
                        float x = p.readFloat();
                        float z = p.readFloat();
                        int deltaMultiplier = p.readByte();
                        float face = p.readFloat();
                        float normalizedHealth = p.readFloat();
                        // The NPC manager receives the raw flags and delta multiplier. Their
                        // meaning is decided there.
                        npcManager.processEntityUpdate(npcId, flags, npcType, x, z, deltaMultiplier, face, normalizedHealth);
                        lastPacketId = MessageID.NPCUpdate;
                    }
                    break;
                case MessageID.ChatMessage: //chatmessage
                    {
                        int npcId = p.readInt();
                        int rank = p.readInt();
                        string senderName = p.readString();
                        string chatText = p.readString();

                        // A speech bubble appears only for messages with a sender name. Messages
                        // without one still go to the chat box.
                        if (senderName != "")
                            PopSpeechBubble(npcId, Player.Instance.GetID(), chatText);

                        GameObject chatBox = UIManager.Instance.getInterface<GameObject>("ChatBox");
                        chatBox.GetComponent<ChatBox>().SendMessageToChat(rank, senderName, chatText);

                        lastPacketId = MessageID.ChatMessage;
                    }
                    break;

                case MessageID.Logout: { //close socket

                        // The socket is closed only when the value matches Config.LOGOUT_KEY. Any
                        // other value is read and ignored.
                        int check = p.readInt(); //close socket.
                        if (check == Config.LOGOUT_KEY)
                        {
                            GISocket.Instance.close();
                        }
                        lastPacketId = MessageID.Logout;
                    }; break;

                case MessageID.OpenInterface: //show interface

                    string interfaceName = p.readLongString();
                    int show = p.readInt();
                    // "inventory" is matched case-insensitively and goes to the InventoryManager.
                    // Any other name is shown or hidden through the UIManager. A show value of 0
                    // hides; any other value shows.
                    if (interfaceName.ToLower().Equals("inventory"))
                    {
                        if (show == 0)
                        {
                            InventoryManager.Instance.hideInventory();
                        }
                        else
                        {
                            InventoryManager.Instance.showInventory();
                        }
                        break;
                    }
                    else
                    {
                        if (show == 0)
                        {
                            UIManager.Instance.hideInterface(interfaceName);
                        }
                        else
                        {
                            UIManager.Instance.showInterface(interfaceName);
                        }
                    }
                    lastPacketId = MessageID.OpenInterface;
                    break;

                case MessageID.SendFrame: //update client UI
                    {
                        string gameObjectName = p.readLongString();
                        string newValue = p.readLongString();
                        var go = GameObject.Find(gameObjectName);
                        // Every name goes to the inventory point display first, before the special
                        // cases below.
                        InventoryManager.Instance.updatePointUIElement(gameObjectName, newValue);
                        if (gameObjectName == "spade_text") Debug.Log("Spade text recieved with value " + newValue);
                        // The name "url" is not a UI object. Its value is opened in the browser
                        // only if it parses as an absolute http or https address.
                        if (gameObjectName.Equals("url"))
                        {
                            if (Uri.TryCreate(newValue, UriKind.Absolute, out Uri targetUri) &&
                                (targetUri.Scheme == Uri.UriSchemeHttp || targetUri.Scheme == Uri.UriSchemeHttps))
                            {
                                Application.OpenURL(targetUri.AbsoluteUri);
                            }
                            break;
                        }
                        if (go != null)
                        {
                            // Components are checked in a fixed order. Stat boxes take their TMP
                            // text from child index 2, then legacy Text, TMP text and Image are
                            // tried. For an Image, the value names a sprite under Sprites/.
                            if (go.name.StartsWith("Stat_Box_"))
                            {
                                go.transform.GetChild(2).GetComponent<TMP_Text>().SetText(newValue);
                            }
                            else if (go.TryGetComponent<Text>(out var text))
                            {
                                text.text = newValue;
                            }
                            else if (go.TryGetComponent<TMP_Text>(out var textmp))
                            {
                                textmp.SetText(newValue);
                            }
                            else if (go.TryGetComponent<Image>(out var img))
                            {
                                img.sprite = OnDemandLoader.Load<Sprite>($"Sprites/{newValue}");
                            }
                        }
                        lastPacketId = MessageID.SendFrame;
                    }
                    break;

                case MessageID.NPCAnimation: //animation update
                    {
                        int id = p.readShort();
                        string animation = p.readString();
                        // Animation updates are dropped if the NPC manager does not exist yet. The
                        // fields are still read, so the stream stays aligned.
                        if (!(npcManager is null))
                            npcManager.AnimationUpdate(id, animation);
                        lastPacketId = MessageID.NPCAnimation;
                        break;
                    }

                case MessageID.PlayerProjectile: // ProjectileUpdate
                    int projectileId = p.readInt();
                    Vector3 direction = new Vector3(p.readFloat(), p.readFloat(), p.readFloat());
                    string projectileName = p.readString();

                    if (playerManager is not null)
                        playerManager.ProcessProjectileUpdate(projectileId, direction, projectileName);

                    lastPacketId = MessageID.PlayerProjectile;
                    break;

                case MessageID.AppearanceUpdate: //playerAppearanceUpdate
                    {
                        int playerId = p.readInt();
                        string skinName = p.readString();

                        // Six equipment ids always follow the skin name. Only slot 0 is passed to
                        // the player manager.
                        for (int i = 0; i < 6; i++)
                        {
                            equiptmentIDs[i] = p.readInt();
                        }
                        playerManager.ProcessAppearenceUpdate(playerId, skinName, equiptmentIDs[0]);
                        // For the local player (id -1), the equipment UI also refreshes, with
                        // every slot amount set to 1.
                        if (playerId == -1) InventoryManager.Instance.updateEquipment(equiptmentIDs, new int[] { 1, 1, 1, 1, 1, 1 });
                        lastPacketId = MessageID.AppearanceUpdate;
                    }
                    break;
                case MessageID.Sound: //play sound
                    string sound = p.readLongString();
                    // A flag byte of 1 means three position floats follow and the sound plays in
                    // 3D. Any other value plays it without position and reads no more floats.
                    if (p.readByte() == 1)
                    {
                        float xpos = p.readFloat();
                        float ypos = p.readFloat();
                        float zpos = p.readFloat();
                        AudioManager.Instance.playSound3D(sound, new Vector3(xpos, ypos, zpos), 1);
                    }
                    else
                        AudioManager.Instance.playSound(sound, 1);
                    lastPacketId = MessageID.Sound;
                    break;
                case MessageID.Graphics: //load gfx
                    {
                        string gfx = p.readLongString();
                        float x = p.readFloat();
                        float y = p.readFloat();
                        float z = p.readFloat();
                        int parent = p.readInt();

                        // Effects are loaded from the gfx/ folder by name. A missing prefab spawns
                        // nothing, but the message's fields have already been read.
                        GameObject gfxPrefab = OnDemandLoader.Load<GameObject>("gfx/" + gfx);
                        if (gfxPrefab != null)
                        {
                            GameObject go = Instantiate(gfxPrefab);
                            go.transform.position = new Vector3(x, y, z);
                            // Crypto drops are aimed at the local player and recorded, so
                            // EnterLobby can clear them.
                            if (go.transform.TryGetComponent<FractionalCryptoDrop>(out var cryptoComponent))
                            {
                                cryptoComponent.targetPlayer = Player.Instance.PlayerEntity;
                                DroppedCryptoInInstance.Add(cryptoComponent);
                            }

                            // Parent ids other than -1 and below 3194 are looked up as players.
                            // Larger ids, or an id with no matching player, leave the effect
                            // unparented in world space.
                            if (parent != -1 && parent < 3194)
                            {
                                var player = PlayerManager.Instance.GetPlayer(parent);
                                if (player != null)
                                {
                                    go.transform.parent = player.transform;
                                }
                            }


                        }
                        lastPacketId = MessageID.Graphics;
                    }
                    break;
                case MessageID.MainPlayerUpdate: //PlayerUpdate
                    {
                        float reloadTime = p.readFloat();
                        float reloadSpeedMultiplier = p.readFloat();
                        int rocketAmmo = p.readByte();

                        int ammo = p.readInt();
                        int health = p.readInt();

                        string animation = p.readString();
                        int score = p.readInt();
                        int damage = p.readInt();

                        Player.Instance.mainPlayerUpdate(reloadTime, reloadSpeedMultiplier, rocketAmmo, ammo, health, animation, score, damage);
                        lastPacketId = MessageID.MainPlayerUpdate;
                    }
                    break;
                case MessageID.UpdateInventory:
                    // The message always holds 24 item ids followed by 24 amounts, not id and
                    // amount pairs.
                    for (int i = 0; i < 24; i++)
                    {
                        inventoryIDs[i] = p.readInt();
                    }
                    for (int i = 0; i < 24; i++)
                    {
                        inventoryAmounts[i] = p.readInt();
                    }
                    InventoryManager.Instance.updateInventory(inventoryIDs, inventoryAmounts);
                    lastPacketId = MessageID.UpdateInventory;
                    break;
                case MessageID.UpdateGroundItems: //Ground Item update 

                    // A count precedes the item records, and each record is an id, x and z triple.
                    // A count of 0 passes empty arrays, so the manager receives an empty list.
                    int itemCounter = p.readInt();
                    int[] itemIDs = new int[itemCounter];
                    int[] itemXs = new int[itemCounter];
                    int[] itemZs = new int[itemCounter];

                    for (int i = 0; i < itemCounter; i++)
                    {
                        itemIDs[i] = p.readInt();
                        itemXs[i] = p.readInt();
                        itemZs[i] = p.readInt();
                    }
                    GroundItemManager.Instance.UpdateGroundItems(itemCounter, itemIDs, itemXs, itemZs);
                    lastPacketId = MessageID.UpdateGroundItems;
                    break;
                case MessageID.UpdateRemotePlayer: //PlayerUpdateExtra

                    int packetPlayerID = p.readInt();
                    float posX = p.readFloat();
                    float posY = p.readFloat();
                    float posZ = p.readFloat();
                    float rotationY = p.readFloat();
                    float lookAngle = p.readFloat();
                    int hitPoints = p.readInt();

                    string username = p.readString();

                    float animX = p.readFloat();
                    float animZ = p.readFloat();
                    float magnitude = p.readFloat();

                    int actionFlags = p.readByte();
                    string forceAnim = p.readString();
                    string voiceID = p.readString();

                    // All fourteen fields are passed as read. The order of reads must match the
                    // argument order.
                    playerManager.ProcessUpdate(packetPlayerID, posX, posY, posZ, rotationY, lookAngle, hitPoints, username, animX, animZ, magnitude, actionFlags, forceAnim, voiceID);
                    lastPacketId = MessageID.UpdateRemotePlayer;
                    break;

                case MessageID.EnemyProjectile: //projectiles coming from entities besides the player.
                    int projectileNpcId = p.readInt();
                    int targetPlayerId = p.readInt();
                    string fileName = p.readString();

                    if (npcManager is not null){ npcManager.ProcessProjectileUpdate(projectileNpcId, targetPlayerId, fileName);}
                    lastPacketId = MessageID.EnemyProjectile;
                    break;

                case MessageID.RenderSettings: //update Enviornment Lighting
                    // The first float is read and discarded so the lighting values that follow
                    // start at the right offset.
                    p.readFloat();

                    float ambientR = p.readFloat();
                    float ambientG = p.readFloat();
                    float ambientB = p.readFloat();

                    float lightIntensity = p.readFloat();

                    float lightR = p.readFloat();
                    float lightG = p.readFloat();
                    float lightB = p.readFloat();

                    float density = p.readFloat();

                    float fogR = p.readFloat();
                    float fogG = p.readFloat();
                    float fogB = p.readFloat();

                    // Ambient lighting is forced to flat mode so the single ambient colour takes
                    // effect, and fog is always switched on.
                    RenderSettings.ambientMode = UnityEngine.Rendering.AmbientMode.Flat;
                    RenderSettings.ambientSkyColor = new Color(ambientR, ambientG, ambientB);
                    RenderSettings.fog = true;


                    // The scene light is found by the object name "Light". If it is absent, only
                    // ambient and fog change.
                    var light = GameObject.Find("Light")?.GetComponent<Light>();
                    if (light)
                    {
                        light.intensity = lightIntensity;
                        light.color = new Color(lightR, lightG, lightB);
                    }

                    RenderSettings.fogDensity = density;
                    RenderSettings.fogColor = new Color(fogR, fogG, fogB);

                    // The camera background is matched to the fog colour, so distant geometry
                    // fades into the sky colour.
                    Camera.main.backgroundColor = RenderSettings.fogColor;

                    lastPacketId = MessageID.RenderSettings;
                    break;

                case MessageID.Knockback:
                    float knockbackAngle = p.readFloat();
                    float knockbackForceMultiplier = p.readFloat();
                    // The current time is stored as the knockback start. The player uses it
                    // together with the angle and force.
                    Player.Instance.knockbackTimer = Time.time;
                    Player.Instance.knockbackAngle = knockbackAngle;
                    Player.Instance.knockbackForceMultiplier = knockbackForceMultiplier;
                    lastPacketId = MessageID.Knockback;
                    break;

                case MessageID.PlayerPing: //show arrow
                {
                    float x = p.readFloat();
                    float y = p.readFloat();
                    float z = p.readFloat();
                    string follow = p.readString();
                    GameObject markerGo = Instantiate(OnDemandLoader.Load<GameObject>("gfx/marker"));
                    var followGO = GameObject.Find(follow);

                    // If the named object exists, the marker sits 2 units above it and is parented
                    // to it, so it follows. Otherwise it stays at the sent position.
                    if (followGO != null)
                    {
                        markerGo.transform.position = followGO.transform.position + new Vector3(0, 2, 0);
                        markerGo.transform.parent = followGO.transform;
                    }
                    else
                    {
                        markerGo.transform.position = new Vector3(x, y, z);
                    }
                    lastPacketId = MessageID.PlayerPing;
                }
                break;
                case MessageID.ForceRemoveEntity: //remove entity
                    int idx = p.readShort();
                    // Ids of 3194 and above are NPCs, offset by 3194; lower ids are players. For
                    // example, 3200 removes NPC 6 and 12 removes player 12.
                    if (idx >= 3194)
                    {
                        var removeID = idx - 3194;
                        NPCManager.Instance.RemoveNPCWithID(removeID);
                    }
                    else
                    {
                        PlayerManager.Instance.RemovePlayerWithID(idx);
                    }

                    lastPacketId = MessageID.ForceRemoveEntity;
                    break;

                case MessageID.SpectatePlayer: // spectatePlayer

                    int spectateID = p.readInt();
                    Player.Instance.spectatePlayer(spectateID);
                    lastPacketId = MessageID.SpectatePlayer;
                    break;

                case MessageID.DeathCamera: //Death Camera start/end
                    int hasDied = p.readByte();
                    // A byte of 1 starts the death camera. Any other value cancels it.
                    if (hasDied == 1)
                    {
                        Player.Instance.BeginDeathCamera();
                    }
                    else
                    {
                        Player.Instance.CancelDeathCamera();
                    }
                    lastPacketId = MessageID.DeathCamera;
                    break;

                case MessageID.CameraShake: //ShakeCamera
                    float amount = p.readFloat();
                    float duration = p.readFloat();
                    float fadeInTime = p.readFloat();
                    float fadeOutTime = p.readFloat();

                    CameraShaker.Instance.ShakeOnce(amount, duration, fadeInTime, fadeOutTime);

                    lastPacketId = MessageID.CameraShake;
                    break;
                case MessageID.FanFair: //Send Popup
                    {
                        var name = p.readString();
                        UnityEngine.Debug.Log(name);
                        // Popups are queued rather than shown at once, so messages that arrive
                        // close together are displayed in turn.
                        UIManager.Instance.fanfairMessageQueue.Enqueue(name);
                        lastPacketId = MessageID.FanFair;
                    }
                    break;
                case MessageID.BloodSplat: //playBloodParticle
                    {
                        float zDir = p.readFloat();
                        int worldId = p.readInt();
                        int entType = p.readInt();
                        int amountOfParticles = p.readInt();
                        int bloodColourIndex = p.readInt();

                        string gfxNameBlood = "vfx_Blood";
                        // Red blood is the default. Entity types 3, 8, 10 and 11 switch to green,
                        // and both are scaled by colourIntensityModifier.
                        Vector4 finalHitColor = RedBloodColour * colourIntensityModifier;
                        if (entType == 3 || entType == 8 || entType == 10 || entType == 11)
                        {
                            finalHitColor = GreenBloodColour * colourIntensityModifier;
                        }

                        // Type 3 with colour index 1 uses a spark effect and unscaled green. Type
                        // 3 with any other index falls back to scaled red blood.
                        if (entType == 3)
                        {
                            gfxNameBlood = bloodColourIndex == 1 ? "HitEffect_Sparks" : "vfx_Blood";
                            finalHitColor = bloodColourIndex == 1 ? GreenBloodColour : RedBloodColour * colourIntensityModifier;
                        }

                        // The effect spawns 2 units above the NPC with the given world id. This
                        // assumes that NPC is known to the manager.
                        Vector3 finalPosition = GetNPCManager().GetNPC(worldId).transform.position;
                        finalPosition.y += 2f;
                        GameObject go = NetworkPooler.Instance.PooledInstantiate(gfxNameBlood, finalPosition, Quaternion.identity);
                        // If the pool returns nothing, the case exits. The fields are already
                        // read, so the remaining messages stay aligned.
                        if (go == null)
                            break;
                        go.transform.forward = new Vector3(0, 0, zDir * -1);

                        VisualEffect vfx = go.GetComponentInChildren<VisualEffect>();
                        if (vfx != null)
                        {
                            // Counts from 1 to 249 are used as sent. Zero, negative or larger
                            // values fall back to 40.
                            float finalParticleCount = amountOfParticles > 0 && amountOfParticles < 250 ? amountOfParticles : 40;
                            vfx.SetVector4(bloodID, finalHitColor);
                            vfx.SetFloat("Rate", finalParticleCount); //damage ticks
                        }
                        // Pooled objects with a VisualEffect are returned after 5 seconds so the
                        // particles can finish. Objects without one are returned after 1 second.
                        NetworkPooler.Instance.PooledDestroy(gfxNameBlood, go, vfx == null ? 1f : 5f);

                        lastPacketId = MessageID.BloodSplat;
                        break;
                    }
                case MessageID.UpdateBankVault:
                    {
                        // The vault always holds 25 slots: 25 ids followed by 25 amounts.
                        int[] vaultIds = new int[25];
                        int[] vaultAmounts = new int[25];
                        for (int i = 0; i < 25; i++)
                        {
                            vaultIds[i] = p.readInt();
                        }
                        for (int i = 0; i < 25; i++)
                        {
                            vaultAmounts[i] = p.readInt();
                        }
                        InventoryManager.Instance.updateBankVault(vaultIds, vaultAmounts);
                        lastPacketId = MessageID.UpdateBankVault;
                    }
                    break;
                case MessageID.CreateGameRoom: //Game Instance Rooms
                    {
                        // Old room buttons are removed before the list is rebuilt, so repeated
                        // messages do not stack duplicates.
                        UIManager.Instance.DeleteGameRoomButtons();
                        int count = p.readInt();
                        for (int i = 0; i < count; i++)
                        {
                            int type = p.readInt();
                            int playerCount = p.readInt();
                            string name = p.readString();
                            Transform parent = null;
                            // Type 0 rooms go under the duo parent with capacity 2, and type 1
                            // under the squad parent with capacity 4. Any other type gets no
                            // parent and capacity 4.
                            if (type == 0)
                                parent = UIManager.Instance.DuoInstanceParent;
                            else if (type == 1) parent = UIManager.Instance.SquadInstanceParent;

                            GameRoomButton btn = Instantiate(OnDemandLoader.Load<GameRoomButton>("Prefabs/interfaces/GameInstance_Button"), Vector3.zero, Quaternion.identity, parent);
                            btn.AssignButtonInfo(name, playerCount, type == 0 ? 2 : 4);
                        }
                        lastPacketId = MessageID.CreateGameRoom;
                    }
                    break;

                case MessageID.EnterLobby: //instance built.
                    // Entering a lobby hides the portal effect, marks the player as not solo,
                    // resumes player updates and destroys every tracked crypto drop from the
                    // previous instance.
                    if (PortalVFX_Object != null)
                        PortalVFX_Object.SetActive(false);
                    Player.Instance.InSoloInstance = false;
                    Player.Instance.updatePlayer = true;
                    UIManager.Instance.SetUIForJoiningLobby();
                    foreach (var crypto in DroppedCryptoInInstance)
                    {
                        Destroy(crypto.gameObject);
                    }
                    DroppedCryptoInInstance.Clear();
                    lastPacketId = MessageID.EnterLobby;
                    break;

                case MessageID.CharacterSelectionStats:
                    //pregames stats
                    {
                        string character = p.readString();
                        float health = p.readFloat();
                        float reloadSpeed = p.readFloat();

                        float damageReducedMultiplier = p.readFloat();
                        // The reduction multiplier is mirrored around 1 for display. For example,
                        // 0.8 becomes 1.2, and 1 stays 1.
                        float normalizedDamageReducedMultiplier = 1 + (1 - damageReducedMultiplier);

                        float walkSpeed = p.readFloat();
                        float runSpeed = p.readFloat();
                        float attackSpeed = p.readFloat();
                        float damage = p.readFloat();

                        var pre = PreGameManager.Instance;
                        var player = Player.Instance;

                        UnityEngine.Debug.Log(character ?? "");
                        pre.SetCharacterName(character);
                        pre.SetMaxHealthStat(health);
                        pre.SetReloadSpeedStat(reloadSpeed);
                        pre.SetDamageReductionStat(normalizedDamageReducedMultiplier);
                        // The move speed display receives the attack speed and run speed values as
                        // read.
                        pre.SetMoveSpeedStat(attackSpeed, runSpeed);
                        pre.SetDamageStat(damage);

                        // The walk and run speeds also become the maximums, so the controller
                        // cannot exceed the selected character's stats.
                        player.playerController.WalkSpeed = walkSpeed;
                        player.playerController.RunSpeed = runSpeed;
                        player.playerController.MaxRunSpeed = runSpeed;
                        player.playerController.MaxWalkSpeed = walkSpeed;
                        // The float health is truncated to int. For example, 99.9 becomes 99.
                        player.MaxHitPoints = (int)health;
                        lastPacketId = MessageID.CharacterSelectionStats;
                    }
                    break;

                case MessageID.VictoryScreenTextColour:
                    {
                        int defeat = p.readInt();
                        // A value of 0 gives red text and the defeat clip. Any other value gives
                        // green text and the victory clip.
                        UIManager.Instance.VictoryText.color = defeat == 0 ? Color.red : Color.green;
                        UIManager.Instance.victoryScreenAudioClip = defeat == 0 ? "SW_Defeat" : "SW_Victory";
                        lastPacketId = MessageID.VictoryScreenTextColour;
                        break;
                    }

                case MessageID.UnderWaterTimer:
                    int maxDuration = p.readInt();
                    // The underwater timer object is enabled before its duration is set.
                    UIManager.Instance.UnderWaterSystem.gameObject.SetActive(true);
                    UIManager.Instance.UnderWaterSystem.MaxDuration = maxDuration;
                    lastPacketId = MessageID.UnderWaterTimer;
                    break;

                case MessageID.InitNPC:
                    //InitialNPC Data
                    int entityId = p.readInt();
                    int weaponId = p.readInt();

                    float moveSpeed = p.readFloat();
                    float scale = p.readFloat();

                    float hue = p.readFloat();
                    float saturation = p.readFloat();

                    float brightness = p.readFloat();

                    NPCManager.Instance.InitializeNpc(entityId, weaponId, moveSpeed, scale, hue, saturation, brightness);
                    lastPacketId = MessageID.InitNPC;
                    break;

                case MessageID.VoiceChat:
                    int commandType = p.readInt();

                    // Only command type 1 carries a string, so it is read only in that case to
                    // keep the following message aligned.
                    if (commandType == 1)
                    {
                        var text = p.readString();
                    }
                    lastPacketId = MessageID.VoiceChat;
                    break;

                case MessageID.WeaponReloadSound: //SoundEffectConstant
                    string audioFileName = p.readLongString();
                    float volume = p.readFloat();
                    AudioManager.Instance.playSound(audioFileName, volume);
                    lastPacketId = MessageID.WeaponReloadSound;
                    break;

                case MessageID.InGameInstance:
                    bool insideInstance = p.readInt() == 1;

                    UIManager.Instance.InGameInstance(insideInstance);

                    lastPacketId = MessageID.InGameInstance;
                    break;
                case MessageID.GameInstanceStats:

                    // The existing stat rows are destroyed first. Unity defers the actual
                    // destruction to the end of the frame, while the new rows are instantiated
                    // right away.
                    var stats = UIManager.Instance.InGameStatsController;
                    //reset
                    foreach (Transform item in stats.PlayerStatsParent.transform)
                    {
                        Destroy(item.gameObject);
                    }
                    // The header is row count, wave and lives, and each row is then name, damage,
                    // headshots and kills.
                    int arrayLength = p.readInt();
                    int currentWave = p.readInt();
                    int livesRemaining = p.readInt();

                    stats.SetData(livesRemaining, currentWave);

                    for (int i = 0; i < arrayLength; i++)
                    {
                        string name = p.readString();
                        int damage = p.readInt();
                        int headshots = p.readInt();
                        int kills = p.readInt();
                        var newPlayerInGameStat = Instantiate(stats.InGameStatsPrefab, stats.PlayerStatsParent);
                        newPlayerInGameStat.SetData(name, damage, headshots, kills);
                    }


                    lastPacketId = MessageID.GameInstanceStats;
                    break;
                case MessageID.NoClip: //noclip
                    bool isNoClipping = p.readInt() == 1;
                    NoClipped = isNoClipping;

                    // Turning noclip on spawns a free camera at the first-person camera's position
                    // and rotation. Turning it off destroys that camera if one exists.
                    if (isNoClipping)
                    {
                        var t = Player.Instance.GetPlayerFirstPersonCamera().transform;
                        currentNoClipCam = Instantiate(noClipCameraPrefab, t.position, t.transform.rotation);
                    }
                    else
                    {
                        if (currentNoClipCam != null)
                            Destroy(currentNoClipCam.gameObject);
                    }

                    // While noclipping, the crosshair, player canvas and quick inventory are
                    // hidden. They return when noclip ends.
                    CrosshairManager.Instance.EnableCrosshair(!isNoClipping);
                    var playerCanvas = UIManager.Instance.getInterface<GameObject>("PlayerCanvas");
                    var chatBoxCanvas = UIManager.Instance.getInterface<GameObject>("ChatBox");
                    var quickInventory = UIManager.Instance.getInterface<GameObject>("QuickInventoryAccess");

                    playerCanvas.SetActive(!isNoClipping);
                    quickInventory.SetActive(!isNoClipping);

                    lastPacketId = MessageID.NoClip;
                    break;

                case MessageID.SellListingExchange: //update sell weapons
                    // A count precedes the records, and each record is an item id, amount and
                    // price. A count of 0 sends empty arrays.
                    int counter = p.readInt();
                    int[] itemIdsSell = new int[counter];
                    int[] amountsSell = new int[counter];
                    int[] pricesSell = new int[counter];

                    for (int i = 0; i < counter; i++)
                    {
                        itemIdsSell[i] = p.readInt();
                        amountsSell[i] = p.readInt();
                        pricesSell[i] = p.readInt();
                    }
                    UIManager.Instance.WeaponExchangeController.UpdateSellItems(itemIdsSell, amountsSell, pricesSell);
                    lastPacketId = MessageID.SellListingExchange;
                    break;

                case MessageID.BuyListingExchange: //update buy stats
                    {
                        // Buy records are the same as sell records with a seller name added at the
                        // end of each.
                        int count = p.readInt();
                        int[] itemIdsBuy = new int[count];
                        int[] amountsBuy = new int[count];
                        int[] pricesBuy = new int[count];
                        string[] sellerNames = new string[count];
                        for (int i = 0; i < count; i++)
                        {
                            itemIdsBuy[i] = p.readInt();
                            amountsBuy[i] = p.readInt();
                            pricesBuy[i] = p.readInt();
                            sellerNames[i] = p.readString();
                        }
                        UIManager.Instance.WeaponExchangeController.UpdateBuyItems(itemIdsBuy, amountsBuy, pricesBuy, sellerNames);
                        lastPacketId = MessageID.BuyListingExchange;
                    }
                    break;

                case MessageID.LoadScene:
                    string someString = p.readString();
                    break;

                case MessageID.OpenPrizeChest: //Prize Chest Item Received
                    // A prize chest message always holds exactly 40 item ids.
                    int[] itemIds = new int[40];
                    for (int i = 0; i < 40; i++)
                    {
                        itemIds[i] = p.readInt();
                    }

                    PrizeChest.Instance.openChest(itemIds);
                    lastPacketId = MessageID.OpenPrizeChest;
                    break;

                case MessageID.SetButtonEnabled:
                    {
                        string buttonName = p.readString();
                        bool enabled = p.readInt() == 1;
                        Debug.Log("button name: " + buttonName + " enabled: " + enabled);
                        GameObject buttonObject = GameObject.Find(buttonName);
                        if (buttonObject != null)
                        {
                            if (buttonObject.TryGetComponent<Image>(out Image imageComponent))
                            {
                                // Enabled buttons are tinted dark grey and disabled ones dark red.
                                // Buttons without an Image, or names not found, are left
                                // unchanged.
                                imageComponent.color = enabled ? new Color(0.227f, 0.227f, 0.2274f) : new Color(0.5f, 0.0707f, 0.0707f);
                            }
                        }
                        lastPacketId = MessageID.SetButtonEnabled;
                        break;
                    }
                case MessageID.ForgingData: //Forge Controller Update
                    {
                        // The tier is read first, then seven ore counts. Each count is stored in
                        // ForgeController and written to the text object named ore_count_ followed
                        // by its index, if that object exists.
                        ForgeController.siegePassTier = p.readInt();
                        for (int i = 0; i < 7; i++)
                        {
                            ForgeController.oreCounts[i] = p.readInt();
                            var oreCountObject = GameObject.Find("ore_count_" + i);
                            if (oreCountObject != null)
                            {
                                if (oreCountObject.TryGetComponent<TextMeshProUGUI>(out TextMeshProUGUI textMeshProUGUI))
                                {
                                    textMeshProUGUI.text = ForgeController.oreCounts[i].ToString();
                                }
                            }
                        }
                        break;
                    }
            }

        }
    }

    /// <summary>
    /// Returns the physical address of the first network interface that is up, as hex digits
    /// without separators. If no interface is up, it returns an empty string.
    /// </summary>
    public string getMacAddress()
    {
        string macAddresses = string.Empty;

        foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
        {
            if (nic.OperationalStatus == OperationalStatus.Up)
            {
                macAddresses += nic.GetPhysicalAddress().ToString();
                break;
            }
        }

        return macAddresses;
    }

    /// <summary>
    /// Shows the message in the sender's speech bubble. If no bubble is found, nothing is shown.
    /// </summary>
    private void PopSpeechBubble(int npcId, int playerId, string message)
    {
        var speechBubble = FindSpeechBubble(npcId, playerId);
        if (speechBubble != null)
            speechBubble.DisplayMessage(message);
    }
    private ChatBubble FindSpeechBubble(int npcId, int playerId)
    {
        // An id equal to the local player's id uses the local bubble. Any other id scans every
        // PlayerEntity in the scene, once per chat message.
        if (npcId == playerId) return Player.Instance.ChatBubble;

        var players = FindObjectsOfType<PlayerEntity>();
        for (int i = 0; i < players.Length; i++)
        {
            if (players[i].GetID() == npcId) return players[i].ChatBubble;
        }
        return null;
    }

    /// <summary>
    /// True when the player camera is at or below WATER_HEIGHT (22). For example, a camera at y
    /// 21.5 counts as underwater.
    /// </summary>
    public bool CheckIfPlayerIsUnderWater()
    {
        return Player.Instance.cameraController.playerCam.transform.position.y <= WATER_HEIGHT;
    }
    /// <summary>
    /// Loads and spawns the player prefab and adds a Player component. Only the local player (id
    /// -1) receives the post-processing volumes and sky materials. The object is named from the
    /// name and id, for example "Player_mainPlayer_id_-1".
    /// </summary>
    private GameObject CreatePlayer(int id, string playerName)
    {
        var go = Instantiate(OnDemandLoader.Load<GameObject>("Prefabs/Player/Player"), Vector3.zero, Quaternion.identity);
        var player = go.AddComponent<Player>();
        if (id == -1)
        {
            player.PlayerEntity.volumeMain = PostProcessingMain;
            player.PlayerEntity.volumeMashroom = PostProcessingMashroom;

            player.PlayerEntity.skyMain = SkyMain;
            player.PlayerEntity.skyMashroom = SkyMashroom;
        }
        player.setId(id);
        player.setPlayerName(playerName);
        go.name = "Player_" + playerName + "_id_" + id;
        return go;
    }

    public void onLogin()
    {
        UIManager.Instance.waveTextController.ResetWaveText();
    }

    public void Onlogout()
    {
        // A missing LoginMusic preference reads as 0, so the main theme plays by default. Any
        // other value passes an empty song name.
        if (PlayerPrefs.GetInt("LoginMusic") == 0)
        {
            AudioManager.Instance.playSong("main_theme", true);
        }
        else
        {
            AudioManager.Instance.playSong("", true);
        }

        LocalPlayerLoggedIn = false;
    }

    /// <summary>
    /// On quit, an open socket gets a logout packet. The output is flushed before closing, so the
    /// packet is actually sent.
    /// </summary>
    private void OnApplicationQuit()
    {
        if (!GISocket.Instance.closed)
        {
            PacketManager.sendLogoutPacket();
            GISocket.Instance.pushOutStream();
            GISocket.Instance.close();
        }
    }

    public void pushOutStreamCR()
    {
        StartCoroutine(PushOutStream());
    }

    /// <summary>
    /// Waits one second before each attempt and keeps resending the login request until a
    /// successful login response sets LocalPlayerLoggedIn.
    /// </summary>
    public IEnumerator PushOutStream()
    {
        while (LocalPlayerLoggedIn == false)
        {
            yield return new WaitForSeconds(1);
            PacketManager.sendLoginRequest(myUsername, myPassword);
        }

    }

}
