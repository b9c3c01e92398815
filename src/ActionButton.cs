/*
 * Routes UI events to game actions by the name of the control that raised them. ButtonPressed
 * plays a click sound and rewrites character-pool names. It then reports the click to the server
 * through PacketManager and runs a local switch. That switch shows or hides canvases through
 * UIManager, starts game instances, sends chat commands, saves or resets settings, or logs in and
 * out. The slider, toggle and dropdown handlers pass values to SettingsMenu by GameObject name,
 * and names that match no case are ignored. loginActionButton stores the credentials on Client,
 * saves or clears remembered details, then opens the socket and sends the login request.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using TMPro;

public class ActionButton
{
    /// <summary>
    /// Expects the GameObject name of the pressed control. The sound plays and the click is
    /// reported for every name, including names the switch ignores.
    /// </summary>
    public static void ButtonPressed(string buttonName)
    {
        AudioManager.Instance.playSound("button_press", 1f);

        // Names that are keys in ServerToClientIndex are replaced before anything else, so both
        // the server packet and the switch see the client-side form. For example, a key that maps
        // to 3 becomes "Character_3". No case below matches that form, so for these names the
        // click packet and the sound are the only effects.
        if (CharacterPool.ServerToClientIndex.ContainsKey(buttonName))
        {
            Debug.Log(buttonName);
            buttonName = $"Character_{CharacterPool.ServerToClientIndex[buttonName]}";
        }

        // Sent before the local switch, so the server hears of the click even if the local
        // handling below throws or does nothing.
        PacketManager.sendButtonClick(buttonName);

        switch (buttonName)
        {
            case "BankVault_ExitVault_Button":
                UIManager.Instance.ResetDefaultCanvasesOnVaultClose();
                break;

            case "Game_Store":
                PacketManager.sendChatMessage("/gamestore");
                break;

            // The solo, duo and squad buttons share one pattern: set GameInstanceType first, then
            // raise OnGameInstancePress so listeners see the new type. Only the Base and Fumarole
            // cases also set InSoloInstance. The Zombie, Waves, Duo and Squad cases leave it as it
            // was.
            case "Join_Room_Solo_Button":
                UIManager.Instance.GameInstanceType = GameInstanceType.Base;
                UIManager.Instance.OnGameInstancePress?.Invoke();
                Player.Instance.InSoloInstance = true;
                break;

            case "Join_Room_Solo_Button_2":
                UIManager.Instance.GameInstanceType = GameInstanceType.Zombie;
                UIManager.Instance.OnGameInstancePress?.Invoke();
                break;

            case "Join_Room_Solo_Button_3":
                UIManager.Instance.GameInstanceType = GameInstanceType.Waves;
                UIManager.Instance.OnGameInstancePress?.Invoke();
                break;

            case "Join_Room_Solo_Button_Fumarole":
                UIManager.Instance.GameInstanceType = GameInstanceType.Fumarole;
                UIManager.Instance.OnGameInstancePress?.Invoke();
                Player.Instance.InSoloInstance = true;
                break;

            case "CreateRoom_Duo":
                UIManager.Instance.GameInstanceType = GameInstanceType.Duo;
                UIManager.Instance.OnGameInstancePress?.Invoke();
                break;

            case "CreateRoom_Squad":
                UIManager.Instance.GameInstanceType = GameInstanceType.Squad;
                UIManager.Instance.OnGameInstancePress?.Invoke();
                break;

            case "flipButton_PriralixFlipFountainScreen":
                // An empty or non-numeric count makes TryParse fail, and then nothing is sent. An
                // input of "5" sends "/fountain 5".
                if (int.TryParse(GameObject.Find("countInputField").GetComponent<TMP_InputField>().text, out int flipCount))
                    PacketManager.sendChatMessage(string.Format("/fountain {0}", flipCount));
                break;

            case "joinlobby_exit_button":
                PacketManager.sendChatMessage("/lobby");
                break;

            case "DiscordButton":
                Application.OpenURL("https://discord.gg/invite/examplegame");
                break;

            // settingsIsActive is set when the options or wallet canvas opens. Most save, reset
            // and return buttons clear it. The Graphics and Audio close buttons hide the options
            // canvas without changing it.
            case "ButtonOptions_EscapeMenu":
                UIManager.Instance.hideInterface("EscapeMenu");
                UIManager.Instance.showInterface("OptionsCanvas");
                SettingsMenu.Instance.settingsIsActive = true;
                break;

            case "ButtonStats_EscapeMenu":
                UIManager.Instance.hideInterface("EscapeMenu");
                UIManager.Instance.showInterface("StatsCanvas");
                break;

            case "Tutorial_StartPlaying":
                UIManager.Instance.hideInterface("TutorialCanvas");
                // Most menu-closing cases follow the same order: hide the canvas first, then call
                // UpdatePlayerOnMenuClose.
                Player.Instance.UpdatePlayerOnMenuClose();
                break;

            case "StatsButton_Return":
                UIManager.Instance.hideInterface("StatsCanvas");
                SettingsMenu.Instance.settingsIsActive = false;
                Player.Instance.UpdatePlayerOnMenuClose();
                break;

            case "ButtonMyPriralixAccount_EscapeMenu":
                UIManager.Instance.hideInterface("EscapeMenu");
                Application.OpenURL("https://game.example/");
                break;

            // The canvases are hidden and the login message is set before the network teardown.
            // The logout packet is sent and the outgoing stream pushed before the socket is
            // closed, so the packet is handed over while the connection still exists. updatePlayer
            // is cleared in between, which stops per-frame player logic such as the throw check in
            // ThrowableController.Update.
            case "ButtonLogout_EscapeMenu":
                UIManager.Instance.hideInterface("EscapeMenu");
                UIManager.Instance.hideInterface("PreGameCanvas");
                UIManager.Instance.hideInterface("InstanceFinderCanvas");

                UIManager.Instance.LoginMessage.text = "You have logged out.";
                Player.Instance.CancelDeathCamera();
                PacketManager.sendLogoutPacket();
                GISocket.Instance.pushOutStream();
                Player.Instance.updatePlayer = false;
                Client.LocalPlayerLoggedIn = false;
                GISocket.Instance.close();
                break;

            case "ButtonReturn_EscapeMenu":
                UIManager.Instance.hideInterface("EscapeMenu");

                // While the game lobby canvases are active, the escape menu is still hidden but
                // UpdatePlayerOnMenuClose is skipped.
                if (UIManager.Instance.IsGameLobbyCanvasesActive())
                    break;

                Player.Instance.UpdatePlayerOnMenuClose();
                break;

            case "ButtonWallet_EscapeMenu":
                UIManager.Instance.hideInterface("EscapeMenu");
                UIManager.Instance.showInterface("CryptoWallet");
                SettingsMenu.Instance.settingsIsActive = true;
                break;

            case "Graphics_ButtonCloseSettings":
                UIManager.Instance.hideInterface("OptionsCanvas");
                Player.Instance.UpdatePlayerOnMenuClose();
                break;

            case "Graphics_ButtonSaveReturn":
                UIManager.Instance.hideInterface("OptionsCanvas");
                // Saving happens after the canvas is hidden. The reset cases instead reset the
                // settings before hiding it.
                SettingsMenu.Instance.SaveGraphicSettings();
                SettingsMenu.Instance.settingsIsActive = false;
                Player.Instance.UpdatePlayerOnMenuClose();
                break;

            case "Graphics_ButtonResetPrefs":
                SettingsMenu.Instance.ResetGraphicSettings();
                UIManager.Instance.hideInterface("OptionsCanvas");
                SettingsMenu.Instance.settingsIsActive = false;
                Player.Instance.UpdatePlayerOnMenuClose();
                break;

            case "Audio_ButtonCloseSettings":
                UIManager.Instance.hideInterface("OptionsCanvas");
                Player.Instance.UpdatePlayerOnMenuClose();
                break;

            case "Audio_ButtonSaveReturn":
                UIManager.Instance.hideInterface("OptionsCanvas");
                SettingsMenu.Instance.SaveAudioSettings();
                SettingsMenu.Instance.settingsIsActive = false;
                Player.Instance.UpdatePlayerOnMenuClose();
                break;

            case "Audio_ButtonResetPrefs":
                SettingsMenu.Instance.ResetAudioSettings();
                UIManager.Instance.hideInterface("OptionsCanvas");
                SettingsMenu.Instance.settingsIsActive = false;
                Player.Instance.UpdatePlayerOnMenuClose();
                break;

            case "Gameplay_ButtonSaveReturn":
                UIManager.Instance.hideInterface("OptionsCanvas");
                SettingsMenu.Instance.SaveGameplaySettings();
                SettingsMenu.Instance.settingsIsActive = false;
                Player.Instance.UpdatePlayerOnMenuClose();
                break;

            case "Gameplay_ButtonResetPrefs":
                SettingsMenu.Instance.ResetGameplaySettings();
                UIManager.Instance.hideInterface("OptionsCanvas");
                SettingsMenu.Instance.settingsIsActive = false;
                Player.Instance.UpdatePlayerOnMenuClose();
                break;

            case "Controls_Save":
                UIManager.Instance.hideInterface("OptionsCanvas");
                SettingsMenu.Instance.settingsIsActive = false;
                Player.Instance.UpdatePlayerOnMenuClose();
                break;

            case "CryptoWallet_Return_Button":
                UIManager.Instance.hideInterface("CryptoWallet");
                SettingsMenu.Instance.settingsIsActive = false;
                Player.Instance.UpdatePlayerOnMenuClose();
                break;

            case "Victory_EndInstance":
                // Only UpdatePlayerOnMenuClose is called here. The victory screen is not hidden in
                // this case.
                Player.Instance.UpdatePlayerOnMenuClose();

                break;

            case "ExitGame_No":
                UIManager.Instance.hideInterface("ExitGameCanvas");
                break;

            case "ExitGame_Yes":
                Debug.Log("QUITTING APPLICATION!");
                Application.Quit();
                break;

            case "loginButton_CreateAccount":
                Application.OpenURL("http://game.example/signup.php");
                Debug.Log("Create Account Button Pressed!");
                break;

            case "CA_RegisterButton":
                Debug.Log("Register Button pressed!");
                break;

            case "CA_BackButton":
                UIManager.Instance.hideInterface("CreateAccountCanvas");
                break;


            case "LoginScreen_ToggleSound":
                // LoginMusic flips between 1 and 0 on each press. When it is 1, the musicOn sprite
                // is shown, the value becomes 0 and the main theme starts. Otherwise the song
                // stops, the musicOff sprite is shown and the value becomes 1. A missing key reads
                // as 0 through GetInt's default, so the first press takes the else branch.
                if (PlayerPrefs.GetInt("LoginMusic") == 1)
                {
                    GameObject.Find("LoginScreen_ToggleSound").GetComponent<Image>().sprite = OnDemandLoader.Load<Sprite>("Sprites/musicOn");
                    PlayerPrefs.SetInt("LoginMusic", 0);
                    AudioManager.Instance.playSong("main_theme", true);
                }
                else
                {
                    AudioManager.Instance.stopSong();
                    GameObject.Find("LoginScreen_ToggleSound").GetComponent<Image>().sprite = OnDemandLoader.Load<Sprite>("Sprites/musicOff");
                    PlayerPrefs.SetInt("LoginMusic", 1);
                }
                break;

            case "loginButton_LoginScreen":
                // Modifier keys held at click time choose the server. Left Control selects
                // Config.LOCAL_HOST and wins over Left Shift, which selects Config.TEST_SERVER.
                // With neither key held, the address from the IP input is used.
                if (Input.GetKey(KeyCode.LeftControl))
                {
                    loginActionButton(Config.LOCAL_HOST);
                }
                else if (Input.GetKey(KeyCode.LeftShift))
                {
                    Debug.Log("Logging into test server.");
                    loginActionButton(Config.TEST_SERVER);
                }
                else
                {
                    loginActionButton(UIManager.Instance.ipInputData);
                }

                //Disable the chat feature and allow login information to be typed.
                UIManager.Instance.ChatInputField.interactable = false;

                break;

            case "Set_IP_Button":
                UIManager.Instance.SetIPInputData();
                break;

            case "Reset_IP_Button":
                UIManager.Instance.ResetIPToDefault();
                break;

            default:
                break;
        }
        
    }

    /// <summary>
    /// Dispatches on the control's GameObject name, so renaming a slider in the scene disconnects
    /// it from SettingsMenu without any error. Unknown names fall through with no effect.
    /// </summary>
    public static void SliderValueChanged(Slider s)
    {
        switch (s.gameObject.name)
        {
            case "Sensitivity_Slider":
                SettingsMenu.Instance.SetSensitivity(s.value);
                break;

            case "Music_Slider":
                SettingsMenu.Instance.SetMusicVolume(s.value);
                break;

            case "SFX_Slider":
                SettingsMenu.Instance.SetSFXVolume(s.value);
                break;

            case "VoiceChatVolumeSlider":
                SettingsMenu.Instance.SetVoiceVolume(s.value);
                break;
        }
    }

    /// <summary>
    /// Each matched toggle copies its current isOn state into the matching SettingsMenu property.
    /// The switch does not flip the value itself.
    /// </summary>
    public static void ToggleValueChanged(Toggle t)
    {
        switch (t.gameObject.name)
        {
            case "AimAssistToggle":
                SettingsMenu.Instance.ToggleAimAssist = t.isOn;
                break;
            case "FPSToggle":
                SettingsMenu.Instance.ToggleFPSCounter = t.isOn;
                break;
            case "PostProcessingToggle":
                SettingsMenu.Instance.TogglePostProcessing = t.isOn;
                break;
            case "InvertYToggle":
                SettingsMenu.Instance.ToggleInvertY = t.isOn;
                break;
            case "RawInputToggle":
                SettingsMenu.Instance.ToggleRawInput = t.isOn;
                break;
            case "SprintToggle":
                SettingsMenu.Instance.ToggleSprintInput = t.isOn;
                break;
            case "ADSToggle":
                SettingsMenu.Instance.ToggleADS = t.isOn;
                break;
        }
    }

    /// <summary>
    /// d.value is the zero-based index of the chosen option, not its label, and that index is what
    /// SettingsMenu receives.
    /// </summary>
    public static void DropdownValueChanged(TMP_Dropdown d)
    {
        switch (d.gameObject.name)
        {
            case "Resolution_Dropdown":
                SettingsMenu.Instance.SetResolution(d.value);
                break;
            case "Quality_Dropdown":
                SettingsMenu.Instance.SetQuality(d.value);
                break;
            case "FPS_Dropdown":
                SettingsMenu.Instance.SetFPS(d.value);
                break;
        }
    }

    /// <summary>
    /// Both fields are trimmed, so input made only of spaces counts as empty. The credentials and
    /// trimmed address are stored on Client before any check, so an empty attempt still overwrites
    /// the earlier values.
    /// </summary>
    public static void loginActionButton(string serverIP)
    {
        var loginMessage = GameObject.Find("loginMessage").GetComponent<TextMeshProUGUI>();
        var username = UIManager.Instance.UserNameInputField.text.Trim();
        var password = UIManager.Instance.PasswordInputField.text.Trim();

        Client.Instance.myUsername = username;
        Client.Instance.myPassword = password;
        Client.Instance.myServerIp = serverIP.Trim();

        //Save login info.
        if (GameObject.Find("ToggleRememberUsername_LoginScreen").GetComponent<Toggle>().isOn)
        {
            // The remember choice is written even when the fields are empty. When it is off, the
            // stored username and password are blanked rather than kept from an earlier login.
            PlayerPreferences.WriteRememberLoginDetails(1);
            PlayerPreferences.WriteUsername(username);
            PlayerPreferences.WritePassword(password);
        }
        else
        {
            PlayerPreferences.WriteUsername("");
            PlayerPreferences.WritePassword("");
            PlayerPreferences.WriteRememberLoginDetails(0);
        }

        // The socket is opened only when both fields are non-empty. The login request follows
        // connect directly, in the same call.
        if (username == string.Empty || password == string.Empty)
        {
            loginMessage.text = "Enter a username and password.";
        }
        else
        {
            GISocket.Instance.connect(serverIP);

            PacketManager.sendLoginRequest(username, password);
            loginMessage.text = "Connecting to server...";
        }
    }
}
