/*
 * Drives the login screen. Start caches the two TMP input fields and restarts them over one frame.
 * It fills the UIManager username and password fields from PlayerPreferences when both remember
 * flags are 1, and it either shows the muted sound icon or starts the main theme, based on the
 * "LoginMusic" pref. Each frame, Update lets Tab alternate focus between username (index 0) and
 * password (index 1). When Return is pressed with both UIManager fields non-empty, it calls
 * ActionButton.loginActionButton with a host picked by the held modifier key.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/* Description:
 * Screen for logging in
 */
public class LoginScreenUI : MonoBehaviour
{
    [SerializeField]
    private GameObject usernameInputField, passwordInputField;

    private TMP_InputField usernameInput, passwordInput;

    /// <summary>
    /// Tab focus index: 0 is the username field and 1 the password field. It starts at 0, so the
    /// first Tab press moves focus to password.
    /// </summary>
    private int inputFieldSelectedIndex;

    private Toggle toggleRememberLoginDetails;

    //settings
    public bool music = false;

    public static LoginScreenUI Instance { get; private set; }

    private void Awake()
    {
        //set instance to this script
        Instance = this;
    }

    private void Start()
    {
        //get input fields
        usernameInput = usernameInputField.GetComponent<TMP_InputField>();
        passwordInput = passwordInputField.GetComponent<TMP_InputField>();

        //fade in input textboxes
        StartCoroutine(ToggleInputFields());

        //toggle remeber details radio button
        toggleRememberLoginDetails = GameObject.Find("ToggleRememberUsername_LoginScreen").GetComponent<Toggle>();

        //draw username if radio is enabled
        drawUsernameIfRadioChecked();

        //set music icon
        if (PlayerPrefs.GetInt("LoginMusic") == 1)
        {
            // A stored value of exactly 1 only swaps the icon sprite, and no song is started in
            // that case.
            GameObject.Find("LoginScreen_ToggleSound").GetComponent<Image>().sprite = OnDemandLoader.Load<Sprite>("Sprites/musicOff");
        }
        else
        {
            AudioManager.Instance.playSong("main_theme", true);

        }
    }

    private IEnumerator ToggleInputFields()
    {
        //disable input fields
        usernameInputField.SetActive(false);
        passwordInputField.SetActive(false);
        // Waits one frame between deactivating and reactivating the fields.
        yield return null;
        //enable
        usernameInputField.SetActive(true);
        passwordInputField.SetActive(true);
    }

    private void Update()
    {
        HandleTabbableInputFields();

        // Reads the UIManager's fields here rather than the cached inputs. Both must be non-null
        // and non-empty, or Return does nothing.
        if (Input.GetKeyDown(KeyCode.Return) && UIManager.Instance.UserNameInputField.text != null && UIManager.Instance.UserNameInputField.text != "" && UIManager.Instance.PasswordInputField.text != null && UIManager.Instance.PasswordInputField.text != "")
        {
            // Left Control and no modifier both use Config.LOCAL_HOST. Only Left Shift picks the
            // literal address.
            if (Input.GetKey(KeyCode.LeftControl))
            {
                //Local
                ActionButton.loginActionButton(Config.LOCAL_HOST);
            }
            else if(Input.GetKey(KeyCode.LeftShift))
            {
                //Live
                ActionButton.loginActionButton("203.0.113.10");
            }
            else
            {
                ActionButton.loginActionButton(Config.LOCAL_HOST);
            }
        }
    }

    private void drawUsernameIfRadioChecked()
    {
        toggleRememberLoginDetails.isOn = true;

        // Credentials are filled only when both remember flags equal 1. Any other stored value
        // unchecks the toggle and leaves the fields untouched.
        if (PlayerPreferences.GetRememberUsername() == 1 && PlayerPreferences.GetRememberPassword() == 1)
        {
            toggleRememberLoginDetails.isOn = true;
        }
        else
        {
            toggleRememberLoginDetails.isOn = false;
        }

        if (toggleRememberLoginDetails.isOn)
        {
            string username = PlayerPreferences.GetUsername();
            string password = PlayerPreferences.GetPassword();

            UIManager.Instance.UserNameInputField.text = username;
            UIManager.Instance.PasswordInputField.text = password;
        }
    }

    private void HandleTabbableInputFields()
    {
        if (Input.GetKeyDown(KeyCode.Tab) == true)
        {
            // Wraps after the last field: 1 becomes 2, which resets to 0, so focus cycles
            // username, password, username.
            inputFieldSelectedIndex++;

            if (inputFieldSelectedIndex > 1)
            {
                inputFieldSelectedIndex = 0;
            }

            SelectInputField();
        }
    }

    private void SelectInputField()
    {
        switch (inputFieldSelectedIndex)
        {
            case 0:
                usernameInput.Select();
                break;
            case 1:
                passwordInput.Select();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Resets the index when username gains focus some other way, so the next Tab press still
    /// advances to password (0 to 1).
    /// </summary>
    public void UsernameSelected()
    {
        inputFieldSelectedIndex = 0;
    }

    public void PasswordSelected()
    {
        inputFieldSelectedIndex = 1;
    }    
}
