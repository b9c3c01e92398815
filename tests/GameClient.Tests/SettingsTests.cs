/*
 * Checks that the options menu stores each setting in PlayerPrefs and applies it at once to the
 * audio mixers, quality level, screen, frame rate and camera. A client restart with StartHost
 * reads the stored values back, while a first start and the reset buttons give the built-in
 * defaults. Mixer volumes are checked in decibels, as 20 × log10 of the slider value. Control help
 * and bindings follow the input device in use. The login screen's music toggle, the Shift+F server
 * address panel and the quit panel shown before login are covered too.
 */
extern alias server;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Xunit;

[Collection("port 3194")]
public class SettingsTests : SessionTest
{
    /// <summary>
    /// Loads the mixer asset by name from Resources/Audio and reads one exposed parameter; the
    /// assert fails the test when the mixer has no parameter of that name.
    /// </summary>
    private static float Mixer(string mixer, string name)
    {
        Assert.True(Resources.Load<AudioMixer>("Audio/" + mixer).GetFloat(name, out var value));
        return value;
    }

    /// <summary>
    /// Every options test logs in, opens the escape menu and the options, then picks the tab by its
    /// button name.
    /// </summary>
    private void OpenOptions(string tab)
    {
        Login();
        Run("action Pause");
        Run("click ButtonOptions_EscapeMenu");
        Run("click " + tab);
    }

    [Fact]
    public void SlidersTogglesAndDropdownsStoreAndApplyTheirValues()
    {
        OpenOptions("AudioButton");
        Run("set Music_Slider 0.1");
        Assert.Equal(0.1f, PlayerPrefs.GetFloat("MusicAudio"));
        // A slider value of 0.1 gives 20 × log10(0.1) = -20 dB on the music mixer.
        Assert.Equal(-20f, Mixer("Music", "musicVol"), 3);

        Run("click GraphicsButton");
        Run("set Quality_Dropdown 0");
        Assert.Equal(0, PlayerPrefs.GetInt("Quality"));
        Assert.Equal(0, QualitySettings.GetQualityLevel());
        // Quality level 0 turns the normal grass painter off and the wheat painter on.
        Assert.False(Find("NormalGrass_Painter").activeSelf);
        Assert.True(Find("Wheat_GrassPainter").activeSelf);

        Run("click ControlsButton");
        Run("set Sensitivity_Slider 7.5");
        // "set" on a toggle takes 1 for on and 0 for off.
        Run("set InvertYToggle 1");
        Assert.Equal(7.5f, Player.Instance.GetComponentInChildren<CameraController>().sensitivity);
        Assert.Equal(1, PlayerPrefs.GetInt("InvertY"));
        Assert.True(SettingsMenu.Instance.ToggleInvertY);
    }

    [Fact]
    public void ARestartAppliesTheStoredValues()
    {
        OpenOptions("AudioButton");
        Run("set SFX_Slider 0.5");
        Run("click GameplayButton");
        Run("set AimAssistToggle 0");
        Run("click GraphicsButton");
        Run("set Resolution_Dropdown 2");
        // Restarts the client, which must then apply the three values just stored.
        StartHost();

        Assert.Equal((1366, 2), (Screen.width, Find("Resolution_Dropdown").GetComponent<TMPro.TMP_Dropdown>().value)); // the options show the screen's size

        Assert.Equal(0.5f, Find("SFX_Slider").GetComponent<Slider>().value);
        // The stored 0.5 comes back on the mixer as 20 × log10(0.5), about -6.02 dB.
        Assert.Equal(20 * Mathf.Log10(0.5f), Mixer("SFX", "sfxVol"), 3);
        Assert.False(SettingsMenu.Instance.ToggleAimAssist);
        Assert.False(Find("AimAssistToggle").GetComponent<Toggle>().isOn);
    }

    [Fact]
    public void FirstStartAppliesTheDefaults()
    {
        // Runs on the login screen without changing any option. The music default of 0.6 gives
        // about -4.44 dB, voice sits at 0 dB, and resolution entry 0 is the 1920-wide screen at 60
        // frames a second.
        Assert.Equal(0.6f, Find("Music_Slider").GetComponent<Slider>().value);
        Assert.Equal(20 * Mathf.Log10(0.6f), Mixer("Music", "musicVol"), 3);
        Assert.Equal(0f, Mixer("Voice", "voiceVol"), 3);
        Assert.Equal(5f, Find("Sensitivity_Slider").GetComponent<Slider>().value);
        Assert.Equal(2, QualitySettings.GetQualityLevel());
        Assert.Equal((1920, 0), (Screen.width, Find("Resolution_Dropdown").GetComponent<TMPro.TMP_Dropdown>().value));
        Assert.Equal(60, Application.targetFrameRate);
        Assert.True(SettingsMenu.Instance.ToggleAimAssist && SettingsMenu.Instance.ToggleFPSCounter && SettingsMenu.Instance.TogglePostProcessing);
        Assert.True(Find("PostProcessing").activeSelf);
        Assert.False(SettingsMenu.Instance.ToggleADS || SettingsMenu.Instance.ToggleInvertY || SettingsMenu.Instance.ToggleRawInput);
    }

    [Fact]
    public void ResetButtonsRestoreTheCodesDefaults()
    {
        OpenOptions("GraphicsButton");
        Run("set Quality_Dropdown 3");
        Run("set FPS_Dropdown 5");
        Run("set Resolution_Dropdown 2");
        // The graphics reset restores quality 2, fps entry 2 and resolution entry 0, and closes
        // the options canvas. The asserts tie fps entry 2 to a target of 60 frames a second.
        Run("click Graphics_ButtonResetPrefs");
        Assert.Equal(0, Find("Resolution_Dropdown").GetComponent<TMPro.TMP_Dropdown>().value); // 1920x1080
        Assert.False(Find("OptionsCanvas").activeSelf);
        Assert.Equal(2, PlayerPrefs.GetInt("Quality"));
        Assert.Equal(2, PlayerPrefs.GetInt("fps"));
        Assert.Equal(60, Application.targetFrameRate);

        // The reset closed the options, so they are reopened through Pause before the gameplay
        // tab.
        Run("action Pause");
        Run("click ButtonOptions_EscapeMenu");
        Run("click GameplayButton");
        Run("set AimAssistToggle 0");
        // The gameplay reset turns aim assist back on, and the stored fps and sensitivity then
        // read their defaults of 2 and 5.
        Run("click Gameplay_ButtonResetPrefs");
        Assert.Equal(1, PlayerPrefs.GetInt("AimAssist"));
        Assert.Equal(2, PlayerPrefs.GetInt("fps"));
        Assert.Equal(5f, PlayerPrefs.GetFloat("Sensitivity"));
    }

    [Fact]
    public void ControlsTabShowsTheLayoutAndBindingsForTheDeviceInUse()
    {
        OpenOptions("ControlsButton");
        // One frame lets the tab show the panel for the current device before it is checked.
        GameHost.Frames(1);
        Assert.True(Find("KeyboardSettings").activeSelf);
        Assert.False(Find("ControllerSettings").activeSelf);
        // The keyboard help text puts each bound key, in orange bold, after the action's name.
        Assert.StartsWith("Jump <color=#FF7600><b>Space</b></color> Sprint", Text("KeyboardHelpText"));

        // Making a DualShock pad the current device switches the tab to the controller panel with
        // the PlayStation image and button names.
        Run("device DualShock4GamepadHID");
        Run("click ControllerControlsButton");
        GameHost.Frames(1);
        Assert.True(Find("ControllerSettings").activeSelf);
        Assert.Equal("PlayStationKeybinds", Find("GamepadKeybindsImage").GetComponent<Image>().sprite.name);
        Assert.StartsWith("Jump Cross Sprint L3", Text("ControllerHelpText"));
    }

    [Fact]
    public void ResetBindingsClearsTheOverridesAndTheSavedKey()
    {
        OpenOptions("ControlsButton");
        // Overrides Jump to J and puts a "rebinds" key in PlayerPrefs, so the reset below has both
        // an override and a saved key to clear.
        GameHost.Action("Jump").ApplyBindingOverride("<Keyboard>/j");
        PlayerPrefs.SetString("rebinds", "{}");
        GameHost.Frames(1);
        Assert.StartsWith("Jump <color=#FF7600><b>J</b></color>", Text("KeyboardHelpText"));

        // The reset removes the override, so Jump shows Space again, and it deletes the saved key.
        Run("click ResetBindings_Button");
        GameHost.Frames(1);
        Assert.Equal("Space", GameHost.Action("Jump").GetBindingDisplayString());
        Assert.False(PlayerPrefs.HasKey("rebinds"));
        Assert.StartsWith("Jump <color=#FF7600><b>Space</b></color>", Text("KeyboardHelpText"));
    }

    [Fact]
    public void LoginMusicToggleSwitchesTheSongAndIconAndIsRemembered()
    {
        var music = AudioManager.Instance.GetComponent<AudioSource>();
        // Before login the main theme plays; the toggle stops it and swaps the icon to musicOff.
        Assert.Equal("main_theme", music.clip.name);
        Run("click LoginScreen_ToggleSound");
        Assert.False(music.isPlaying);
        Assert.Equal("musicOff", Find("LoginScreen_ToggleSound").GetComponent<Image>().sprite.name);

        StartHost();
        // After the restart the off state is remembered: no clip is loaded and the icon stays off
        // until the toggle is clicked again.
        Assert.Null(AudioManager.Instance.GetComponent<AudioSource>().clip);
        Assert.Equal("musicOff", Find("LoginScreen_ToggleSound").GetComponent<Image>().sprite.name);
        Run("click LoginScreen_ToggleSound");
        Assert.Equal("musicOn", Find("LoginScreen_ToggleSound").GetComponent<Image>().sprite.name);
        Assert.True(AudioManager.Instance.GetComponent<AudioSource>().isPlaying);
    }

    [Fact]
    public void ShiftFOpensSetIpAndTheLoginButtonUsesTheTypedAddressUntilReset()
    {
        // Shift+F opens the address panel, and Set_IP keeps the typed address and closes the
        // panel.
        Run("key LeftShift+F");
        Assert.True(Find("Set_IP").activeSelf);
        Run("type IP_InputField 127.0.0.2");
        Run("click Set_IP_Button");
        Assert.False(Find("Set_IP").activeSelf);

        Run("type usernameInputField alice");
        Run("type passwordInputField secret");
        Run("click loginButton_LoginScreen");
        // The login button connects to the typed address, and after ten frames the login screen is
        // still up.
        Assert.Equal("127.0.0.2", Client.Instance.myServerIp);
        GameHost.Frames(10, true);
        Assert.True(Find("LoginScreen").activeSelf);

        Run("key LeftShift+F");
        // Reset_IP returns to the default address, and the fields typed earlier then log in.
        Run("click Reset_IP_Button");
        Run("click loginButton_LoginScreen");
        FramesUntil(() => !Find("LoginScreen").activeSelf);
    }

    [Fact]
    public void PauseTogglesTheQuitPanelAndYesQuits()
    {
        // Before login, Pause opens and closes the quit panel, and Yes asks the application to
        // quit.
        Run("action Pause");
        Assert.True(Find("ExitGameCanvas").activeSelf);
        Run("action Pause");
        Assert.False(Find("ExitGameCanvas").activeSelf);

        Run("action Pause");
        Run("click ExitGame_Yes");
        Assert.True(Application.IsQuitting);
    }
}
