/*
 * Builds the settings menu, applies the stored settings when the scene starts, and writes each
 * change back to PlayerPrefs. Start fills the resolution dropdown, then runs the four Save*
 * methods. Each of those reads a stored value, or its default, and passes it through a setter or
 * property. That setter applies the value and stores it again, and then the matching UI control is
 * set to show it. Other code reaches the menu through the static Instance and reads the toggle
 * properties. The Reset* methods delete or overwrite keys and then run the same apply path.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using TMPro;
using UnityEngine.UI;
using UnityEngine.InputSystem;

public class SettingsMenu : MonoBehaviour
{
	public bool settingsIsActive;
	[SerializeField] private InputActionReference holdAimAction, pressAimAction;
	/// <summary>
	/// Assigned in Awake, so if more than one menu exists, the one that woke last is kept.
	/// </summary>
	public static SettingsMenu Instance;

	[SerializeField] private TMP_Text fps_Text;
	/// <summary>
	/// Scaled seconds since the FPS text was last refreshed; it only advances while the counter is
	/// on.
	/// </summary>
	private float timer;

	/// <summary>
	/// PlayerPrefs keys; each value is read and written under these exact strings.
	/// </summary>
	private const string PREFS_MUSICAUDIO = "MusicAudio";
	private const string PREFS_SFXAUDIO = "SFXaudio";
	private const string PREFS_VOICEAUDIO = "VoiceChatAudio";
	[Header("Voice Chat Assignments")]
	[SerializeField] TMP_Dropdown microphoneDropdown;
	[SerializeField] Toggle pushToTalkToggle, muteVoiceToggle, deafenVoiceToggle;
	[SerializeField] Slider voiceChatVolumeSlider;
	const string PREFS_MUTEVOICE = "MuteVoice";
	const string PREFS_DEAFENVOICE = "DeafenVoice";
	const string PREFS_MICROPHONENAME_INDEX = "MicrophoneName";
	const string PREFS_TOGGLEVOICE = "ToggleVoice";

	const string PREFS_AIMASSIST = "AimAssist";
	const string PREFS_TOGGLEFPS = "fpsToggle";
	const string PREFS_TOGGLEPOSTPROCESSING = "PostProcessing";
	const string PREFS_TOGGLE_RAW_INPUT = "RawInput";
	const string PREFS_INVERT_Y = "InvertY";
	const string PREFS_TOGGLE_SPRINT = "ToggleSprint";
	const string PREFS_TOGGLE_ADS = "ToggleADS";
	const string PREFS_RESOLUTION = "Resolution";
	const string PREFS_QUALITY = "Quality";
	const string PREFS_FPS = "fps";
	const string PREFS_SENS = "Sensitivity";

	[Header("DropDown assignments")]
	[SerializeField] TMP_Dropdown resolutionDropdown;
	[SerializeField] TMP_Dropdown qualityDropdown;
	[SerializeField] TMP_Dropdown fpsDropdown;
	[SerializeField] Slider sensitivitySlider;

	[Header("Audio Mixers")]
	[SerializeField] AudioMixer musicMixer;
	[SerializeField] AudioMixer voiceMixer;
	public AudioMixer sfxMixer;

	[Header("Volume Sliders")]
	[SerializeField] Slider musicSlider;
	[SerializeField] Slider sfxSlider;

	[Header("Toggles")]
	[SerializeField] Toggle invertYToggle, aimAssistToggle, FPSCounterToggle, postProcessingToggle, rawInputToggle, sprintToggle, adsToggle;

	/// <summary>
	/// Volumes are linear slider values in the mixer setters' 0 to 1 form; 0.6 becomes about -4.4
	/// dB.
	/// </summary>
	const float defaultMusicVolume = 0.6f, defaultSFXVolume = 0.6f, defaultVoiceVolume = 1f, defaultSensitivity = 5f;
	/// <summary>
	/// Toggle defaults use 1 for on and 0 for off, matching the `== 1` reads below; FPS index 2
	/// maps to 60 in SetFPS.
	/// </summary>
	const int defaultInvertY = 0, defaultRawInput = 0, defaultAimAssist = 1, defaultPushToTalk = 0, defaultFPS_DropdownIndex = 2, defaultFPS_ToggleValue = 1,
		defaultPostProcessing_ToggleValue = 1, defaultMuteToggleValue = 1, defaultDeafenToggleValue = 1, defaultADSToggleValue = 0, defaultSprintToggleValue = 0;
	private bool toggleAimAssist = true, toggleFPSCounter = true;
	/// <summary>
	/// Found by name on first use and cached by EnsurePainter.
	/// </summary>
	GrassComputeScript normalGrassPainter, tallGrassPainter, wheatPainter, outOfMapPainter;

	bool toggleRawInput, toggleSprintInput, toggleADS, toggleInvertY, togglePostProcessing;
	private void Awake()
	{
		Instance = this;
	}
	private void Start()
	{
		// The dropdown must hold its options before the stored settings are applied and shown.
		SetDesktopResolutionOnStart();
		SetSettingsPrefsOnGameStart();
	}
	private void SetDesktopResolutionOnStart()
    {
		int currentResIndex = PlayerPrefs.GetInt(PREFS_RESOLUTION, 0);
		var resolutions = Screen.resolutions;
		List<string> res = new List<string>();
		var desktopRefreshRate = Screen.currentResolution.refreshRate;
		int currentIndex = 0;
		// Highest first, as the dropdown lists them and SetResolution counts them.
		for (int i = resolutions.Length - 1; i >= 0; i--)
        {
			string option = resolutions[i].width.ToString() + "x" + resolutions[i].height.ToString();
			// Modes at other refresh rates are left out, so the list has one entry per size at the
			// desktop rate.
			if (IsAtDesktopRate(resolutions[i], desktopRefreshRate))
            {
				res.Add(option);
				if (resolutions[i].width == Screen.width && resolutions[i].height == Screen.height)
                {
					// currentIndex counts only the kept modes, so it matches the position of this
					// entry in the dropdown.
					resolutionDropdown.value = currentIndex;
				}
				currentIndex++;
            }
        }
		resolutionDropdown.ClearOptions();
		resolutionDropdown.AddOptions(res);
		resolutionDropdown.RefreshShownValue();
		// The stored index, or 0 (the top entry) when none is stored, is what the dropdown finally
		// shows.
		resolutionDropdown.value = PlayerPrefs.GetInt(PREFS_RESOLUTION, 0);
	}
	private static bool IsAtDesktopRate(Resolution resolution, int desktopRefreshRate)
	{
		// A mode counts as within 1 Hz of the desktop rate; with a desktop rate of 60, modes at
		// 59, 60 and 61 Hz pass.
		return resolution.refreshRate >= desktopRefreshRate - 1 && resolution.refreshRate <= desktopRefreshRate + 1;
	}
	void Update()
	{
		// When the counter is off, Update leaves the text alone; the ToggleFPSCounter setter has
		// already cleared it.
		if (ToggleFPSCounter)
		{
			timer += Time.deltaTime;
			if (timer >= 0.75f)
			{
				// The value shown is the rate of one frame, not an average; an unscaled delta of
				// 0.016 s gives 62.5, and the cast truncates it to 62.
				int fps = (int)(1.0f / Time.unscaledDeltaTime);
				fps_Text.SetText("{0}", fps);
				timer = 0.0f;
			}
		}
    }
    public void SetQuality(int qualityIndex)
	{
		QualitySettings.SetQualityLevel(qualityIndex);
		// Quality changes before a map with grass exists skip the painter switch.
		if(normalGrassPainter != null || GameObject.Find("NormalGrass_Painter") != null)
        {
			SwitchThroughGrassPainters(qualityIndex);
        }
		// Stored even when no painters were switched, so the level is applied again by
		// SaveGraphicSettings.
		PlayerPrefs.SetInt(PREFS_QUALITY, qualityIndex);
	}
	private void SwitchThroughGrassPainters(int index)
    {
		// Cached references matter here, because GameObject.Find only returns active objects and
		// this switch deactivates some painters.
		EnsurePainter(ref normalGrassPainter, "NormalGrass_Painter");
		EnsurePainter(ref tallGrassPainter, "TallGrass_Painter");
		EnsurePainter(ref wheatPainter, "Wheat_GrassPainter");
		EnsurePainter(ref outOfMapPainter, "OutOfMapGrass_Painter");

		// Level 0 keeps only wheat, level 1 adds tall grass, and levels 2 and 3 enable all four
		// painters; any other level leaves them as they are.
		switch (index)
        {
			case 0:
				normalGrassPainter.gameObject.SetActive(false);
				tallGrassPainter.gameObject.SetActive(false);
				outOfMapPainter.gameObject.SetActive(false);
				wheatPainter.gameObject.SetActive(true);
				break;
			case 1:
				normalGrassPainter.gameObject.SetActive(false);
				outOfMapPainter.gameObject.SetActive(false);
				tallGrassPainter.gameObject.SetActive(true);
				wheatPainter.gameObject.SetActive(true);
				break;
			case 2:
			case 3:
				normalGrassPainter.gameObject.SetActive(true);
				tallGrassPainter.gameObject.SetActive(true);
				outOfMapPainter.gameObject.SetActive(true);
				wheatPainter.gameObject.SetActive(true);
				break;
			default:
				break;
        }
	}
	internal static void EnsurePainter(ref GrassComputeScript painter, string name)
	{
		// Unity's bool conversion also treats a destroyed component as missing, so a painter from
		// an unloaded scene is looked up again.
		if (!painter)
		{
			painter = GameObject.Find(name).GetComponent<GrassComputeScript>();
		}
	}
	public bool ToggleRawInput
	{
		get => toggleRawInput;
		set
		{
			toggleRawInput = value;
			// Stored as 1 or 0, because the Save* methods read these keys back with `== 1`.
			PlayerPrefs.SetInt(PREFS_TOGGLE_RAW_INPUT, value ? 1 : 0);
		}
	}
	public bool ToggleSprintInput
	{
		get => toggleSprintInput;
		set
		{
			toggleSprintInput = value;
			PlayerPrefs.SetInt(PREFS_TOGGLE_SPRINT, value ? 1 : 0);
		}
	}
	public bool ToggleADS
	{
		get => toggleADS;
		set
		{
			toggleADS = value;
			// The action is switched before the value is stored, so the input setup and the
			// preference change together.
			SetAimActionToUse(value);
			PlayerPrefs.SetInt(PREFS_TOGGLE_ADS, value ? 1 : 0);
		}
	}
	void SetAimActionToUse(bool usePressAim)
    {
		// Exactly one aim action is enabled at a time: press aim when true, hold aim when false.
		if (usePressAim)
		{
			holdAimAction.action.Disable();
			pressAimAction.action.Enable();
		}
		else
        {
			holdAimAction.action.Enable();
			pressAimAction.action.Disable();
        }
	}
	public bool ToggleInvertY
	{
		get => toggleInvertY;
		set
		{
			toggleInvertY = value;
			PlayerPrefs.SetInt(PREFS_INVERT_Y, value ? 1 : 0);
		}
	}
	public bool ToggleAimAssist
	{
		get => toggleAimAssist;
		set
		{
			toggleAimAssist = value;
			PlayerPrefs.SetInt(PREFS_AIMASSIST, value ? 1 : 0);
		}
	}
	public bool ToggleFPSCounter
	{
		get => toggleFPSCounter;
		set
		{
			toggleFPSCounter = value;
			PlayerPrefs.SetInt(PREFS_TOGGLEFPS, value ? 1 : 0);

			// The text is cleared here because Update stops refreshing it while the counter is
			// off.
			if (!toggleFPSCounter)
            {
				fps_Text.SetText("", true);
			}
		}
	}
	public bool TogglePostProcessing
	{
		get => togglePostProcessing;
		set
		{
			togglePostProcessing = value;
			PlayerPrefs.SetInt(PREFS_TOGGLEPOSTPROCESSING, value ? 1 : 0);
			// Applied by turning a whole object on or off, which assumes Client.Instance exists
			// when this runs.
			Client.Instance.PostProcessingObject.SetActive(value);
		}
	}

	public void SetResolution(int resolutionIndex)
	{
		// Counts, from the end, only the modes at the desktop rate, as the dropdown lists them.
		var desktopRefreshRate = Screen.currentResolution.refreshRate;
		// ElementAt throws ArgumentOutOfRangeException for an index past the filtered list.
		var chosenResolution = Screen.resolutions.Where(r => IsAtDesktopRate(r, desktopRefreshRate)).Reverse().ElementAt(resolutionIndex);
		// Always fullscreen, and always at the current desktop refresh rate.
		Screen.SetResolution(chosenResolution.width, chosenResolution.height, true, Screen.currentResolution.refreshRate);
		PlayerPrefs.SetInt(PREFS_RESOLUTION, resolutionIndex);
	}
	public void SetSensitivity(float sensitivity)
    {
		// Applied to the camera controller under the first Player found; with no Player, the value
		// is only stored.
		var player = FindObjectOfType<Player>();
		if (player != null)
        {
			var cameraController = player.gameObject.GetComponentInChildren<CameraController>();
			cameraController.sensitivity = sensitivity;
        }
		PlayerPrefs.SetFloat(PREFS_SENS, sensitivity);
	}
	public void SetFPS(int fpsIndex)
    {
		// vSync is cleared first because Unity ignores targetFrameRate while vSyncCount is above
		// 0.
		QualitySettings.vSyncCount = 0;
		switch (fpsIndex)
		{
			case 0:
				// Index 0 syncs to every vertical blank and leaves targetFrameRate at its last
				// value.
				QualitySettings.vSyncCount = 1;
				break;
			case 1:
				Application.targetFrameRate = 30;
				break;
			case 2:
				Application.targetFrameRate = 60;
				break;
			case 3:
				Application.targetFrameRate = 120;
				break;
			case 4:
				Application.targetFrameRate = 144;
				break;
			case 5:
				Application.targetFrameRate = 240;
				break;
			case 6:
				Application.targetFrameRate = 1000;
				break;
			default:
				// An unknown index caps the rate at 60, but the raw index is still the one stored
				// below.
				Application.targetFrameRate = 60;
				break;
		}
		PlayerPrefs.SetInt(PREFS_FPS, fpsIndex);
	}
	public void SetMusicVolume(float volume)
    {
		// Converts the linear slider value to decibels: 1 gives 0 dB and 0.1 gives -20 dB.
		musicMixer.SetFloat("musicVol", Mathf.Log10(volume) * 20);
		PlayerPrefs.SetFloat(PREFS_MUSICAUDIO, volume);
	}
	public void SetSFXVolume(float volume)
	{
		sfxMixer.SetFloat("sfxVol", Mathf.Log10(volume) * 20);
		PlayerPrefs.SetFloat(PREFS_SFXAUDIO, volume);
	}
	public void SetVoiceVolume(float volume)
	{
		voiceMixer.SetFloat("voiceVol", Mathf.Log10(volume) * 20);
		PlayerPrefs.SetFloat(PREFS_VOICEAUDIO, volume);
	}

	public void SaveGraphicSettings()
    {
		// Despite the name, these methods load: each reads the stored value, applies it, which
		// stores it again, and then sets the control to match.
		SetQuality(PlayerPrefs.GetInt(PREFS_QUALITY, 2));
		qualityDropdown.value = PlayerPrefs.GetInt(PREFS_QUALITY, 2);

		SetFPS(PlayerPrefs.GetInt(PREFS_FPS, defaultFPS_DropdownIndex));
		fpsDropdown.value = PlayerPrefs.GetInt(PREFS_FPS, defaultFPS_DropdownIndex);

		TogglePostProcessing = (PlayerPrefs.GetInt(PREFS_TOGGLEPOSTPROCESSING, defaultPostProcessing_ToggleValue) == 1) ? true : false;
		postProcessingToggle.isOn = (PlayerPrefs.GetInt(PREFS_TOGGLEPOSTPROCESSING, defaultPostProcessing_ToggleValue) == 1) ? true : false;
	}
	public void SaveAudioSettings()
    {
		SetMusicVolume(PlayerPrefs.GetFloat(PREFS_MUSICAUDIO, defaultMusicVolume));
		musicSlider.value = PlayerPrefs.GetFloat(PREFS_MUSICAUDIO, defaultMusicVolume);

		SetSFXVolume(PlayerPrefs.GetFloat(PREFS_SFXAUDIO, defaultSFXVolume));
		sfxSlider.value = PlayerPrefs.GetFloat(PREFS_SFXAUDIO, defaultSFXVolume);

		SetVoiceVolume(PlayerPrefs.GetFloat(PREFS_VOICEAUDIO, defaultVoiceVolume));
		voiceChatVolumeSlider.value = PlayerPrefs.GetFloat(PREFS_VOICEAUDIO, defaultVoiceVolume);
	}
	public void SaveGameplaySettings()
    {
		// Sets the property and then the toggle, so the stored value and the UI agree.
		ToggleAimAssist = (PlayerPrefs.GetInt(PREFS_AIMASSIST, defaultAimAssist) == 1) ? true : false;
		aimAssistToggle.isOn = (PlayerPrefs.GetInt(PREFS_AIMASSIST, defaultAimAssist) == 1) ? true : false;

		ToggleFPSCounter = (PlayerPrefs.GetInt(PREFS_TOGGLEFPS, defaultFPS_ToggleValue) == 1) ? true : false;
		FPSCounterToggle.isOn = (PlayerPrefs.GetInt(PREFS_TOGGLEFPS, defaultFPS_ToggleValue) == 1) ? true : false;

		ToggleADS = (PlayerPrefs.GetInt(PREFS_TOGGLE_ADS, defaultADSToggleValue) == 1) ? true : false;
		adsToggle.isOn = (PlayerPrefs.GetInt(PREFS_TOGGLE_ADS, defaultADSToggleValue) == 1) ? true : false;
	}
	public void SaveControlSettings()
    {
		// Sensitivity only reaches the camera if a Player already exists at this point.
		SetSensitivity(PlayerPrefs.GetFloat(PREFS_SENS, defaultSensitivity));
		sensitivitySlider.value = PlayerPrefs.GetFloat(PREFS_SENS, defaultSensitivity);

		ToggleInvertY = (PlayerPrefs.GetInt(PREFS_INVERT_Y, defaultInvertY) == 1) ? true : false;
		invertYToggle.isOn = (PlayerPrefs.GetInt(PREFS_INVERT_Y, defaultInvertY) == 1) ? true : false;

		ToggleRawInput = (PlayerPrefs.GetInt(PREFS_TOGGLE_RAW_INPUT, defaultRawInput) == 1) ? true : false;
		rawInputToggle.isOn = (PlayerPrefs.GetInt(PREFS_TOGGLE_RAW_INPUT, defaultRawInput) == 1) ? true : false;

		ToggleSprintInput = (PlayerPrefs.GetInt(PREFS_TOGGLE_SPRINT, defaultSprintToggleValue) == 1) ? true : false;
		sprintToggle.isOn = (PlayerPrefs.GetInt(PREFS_TOGGLE_SPRINT, defaultSprintToggleValue) == 1) ? true : false;
	}
	private void SetSettingsPrefsOnGameStart()
    {
		// Runs from Start, after the resolution dropdown has been filled.
		SaveGraphicSettings();
		SaveAudioSettings();
		SaveGameplaySettings();
		SaveControlSettings();
	}

	public void ResetGraphicSettings()
    {
		// Resolution is reset directly rather than through SetResolution, because the default is a
		// fixed 1920x1080.
		PlayerPrefs.DeleteKey(PREFS_RESOLUTION);
		PlayerPrefs.DeleteKey(PREFS_QUALITY);
		PlayerPrefs.DeleteKey(PREFS_FPS);
		Screen.SetResolution(1920, 1080, true, Screen.currentResolution.refreshRate);
		// The key was just deleted, so the dropdown shows index 0.
		resolutionDropdown.value = PlayerPrefs.GetInt(PREFS_RESOLUTION, 0);
		SetFPS(defaultFPS_DropdownIndex);
		// SetFPS has just stored the default, so the fallback here is never used.
		fpsDropdown.value = PlayerPrefs.GetInt(PREFS_FPS, defaultFPS_DropdownIndex);
		// Quality 2 enables all four grass painters when a map with grass is loaded.
		SetQuality(2);
		qualityDropdown.value = PlayerPrefs.GetInt(PREFS_QUALITY, 2);
	}
	public void ResetAudioSettings()
    {
		PlayerPrefs.DeleteKey(PREFS_MUSICAUDIO);
		PlayerPrefs.DeleteKey(PREFS_SFXAUDIO);
		PlayerPrefs.DeleteKey(PREFS_VOICEAUDIO);
		// With the keys gone, the fallbacks 0.6, 0.6 and 1 are applied and stored again.
		SaveAudioSettings();
	}
	public void ResetGameplaySettings()
    {
		PlayerPrefs.DeleteKey(PREFS_SENS);
		PlayerPrefs.DeleteKey(PREFS_AIMASSIST);
		PlayerPrefs.DeleteKey(PREFS_FPS);

		// Only sensitivity, aim assist and FPS are reset; the three reapply calls also reapply
		// every other stored setting in their groups.
		PlayerPrefs.SetFloat(PREFS_SENS, defaultSensitivity);
		PlayerPrefs.SetInt(PREFS_AIMASSIST, defaultAimAssist);
		PlayerPrefs.SetInt(PREFS_FPS, defaultFPS_DropdownIndex);
		SaveGameplaySettings();
		SaveControlSettings();
		SaveGraphicSettings();
	}
	void OnApplicationQuit()
    {
		// Writes the preferences set this session to disk.
		PlayerPrefs.Save();
    }
}
