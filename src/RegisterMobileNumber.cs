/*
 * Drives a phone-number registration panel: a country-code dropdown built from the CSV reader's
 * list, a number field whose masking can be toggled, and a submit button that sends the code plus
 * the number as a "/register" chat command. While the panel is enabled,
 * Player.Instance.updatePlayer is held false, and OnDisable sets it back to true. Start wires the
 * listeners once, whereas OnEnable resets the field, visibility and code text each time the panel
 * opens. After a submit, a coroutine hides the panel two seconds later.
 */
using System.Collections.Generic;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class RegisterMobileNumber : MonoBehaviour
{
    [SerializeField] private Button submitButton;
    [SerializeField] private Button toggleNumberVisability;
    [SerializeField] private Image toggleVisabilityIcon;

    [Space]
    [SerializeField] private TMP_Text countryCodeText;
    [SerializeField] private TMP_Dropdown countryCodeDropdown;
    [SerializeField] private Transform dropdownContentsTransform;
    private string selectedCountryCode;

    [Space]
    [SerializeField] private TMP_InputField inputField;

    [SerializeField] private Button closeMenuButton;

    [SerializeField] private Sprite invisibleIcon;
    [SerializeField] private Sprite visibleIcon;


    /// <summary>
    /// Flipped by OnToggleNumberVisibilityPressed; true shows the number as plain text.
    /// </summary>
    private bool isVisible = false;

    /// <summary>
    /// Holds the pending auto-close so that a repeated submit can cancel it and start a new one.
    /// </summary>
    private Coroutine closeRoutine;


    [SerializeField] private TMP_Text webRequestState;
    [SerializeField] private RawImage webRequestQRCode;



    private void OnEnable()
    {
        if (Player.Instance != null)
        {
            Player.Instance.updatePlayer = false;
        }
        submitButton.transform.GetChild(0).GetComponent<TMP_Text>().text = "Submit";
        isVisible = false;

        inputField.text = "";
        inputField.contentType = TMP_InputField.ContentType.Password;
        inputField.ForceLabelUpdate();

        // Because isVisible was just set to false, this toggle leaves it true, so the field ends
        // in Standard mode with the visible icon, replacing the Password type set above.
        OnToggleNumberVisibilityPressed();
        // The shown code is reset on each open; the dropdown's own selected index is not changed
        // here.
        countryCodeText.SetText("+93");
    } 


    private void Start()
    {
        PopulateDropdown();

        submitButton.onClick.AddListener(OnSubmitPressed);
        toggleNumberVisability.onClick.AddListener(OnToggleNumberVisibilityPressed);
        closeMenuButton.onClick.AddListener(OnCloseMenuPressed);
        countryCodeDropdown.onValueChanged.AddListener(OnCountrySelected);
    }

    private void PopulateDropdown()
    {
        CSVReader csvReader = UIManager.Instance.GetCSVReader();
        List<string> options = new List<string>();

        // Takes the first csvReader.size entries in order; OnCountrySelected relies on dropdown
        // index i matching CountryCodes[i].
        for (int i = 0; i < csvReader.size; i++)
        {
            options.Add(csvReader.SW_CountryCodes.CountryCodes[i].Name);
        }

        countryCodeDropdown.ClearOptions();
        countryCodeDropdown.AddOptions(options);
        countryCodeDropdown.RefreshShownValue();
        AssignComponentsToDropdownElements();
    }

    private void OnCountrySelected(int index)
    {
        CSVReader csvReader = UIManager.Instance.GetCSVReader();

        // A Code of 44, for example, is displayed as "+44".
        string code = "+" + csvReader.SW_CountryCodes.CountryCodes[index].Code;
        countryCodeText.SetText(code);
    } 


    private void AssignComponentsToDropdownElements()
    {
        // Iterate through all items except for the 'placeholder' object as it can never be clicked - it's a disabled button.
        for (int i = dropdownContentsTransform.childCount - 1, j = 0; j < i; j++)
        {
            // Starting j at 0 and stopping before i, which is childCount - 1, skips only the last
            // child.
            Transform child = dropdownContentsTransform.GetChild(j);

            // Check to see if the child has any components that would make it selectable, button etc
            if (child.TryGetComponent<Selectable>(out Selectable result))
            {
                // Add the components so elements of the dropdown behaves like all other menus in the game.
                child.gameObject.AddComponent<MoveScrollRect>();
                child.gameObject.AddComponent<VerticalButtonNavigation>();
            }          
        }
    }

    private void OnSubmitPressed()
    {
        // Trim removes only leading and trailing spaces, so any spaces inside the number stay in
        // the sent text; "+44" and "12345" join as "+4412345".
        string fullNumber = countryCodeText.text.Trim() + inputField.text.Trim();

        // The command is sent without checking the number, and the field is cleared straight
        // after.
        PacketManager.sendChatMessage("/register " + fullNumber);
        inputField.text = "";

        submitButton.transform.GetChild(0).GetComponent<TMP_Text>().text = "Message Sent.";

        if (fullNumber.Length > 0)
        {
            // Stopping the earlier coroutine means only the timer from the latest submit can close
            // the panel.
            if (closeRoutine != null)
            {
                StopCoroutine(closeRoutine);
            }
            closeRoutine = StartCoroutine(CloseMenu());
        }
    }
    
    private IEnumerator CloseMenu()
    {
        // WaitForSeconds uses scaled time, so a time scale of 0 keeps the panel open.
        yield return new WaitForSeconds(2);
        // Deactivating the object runs OnDisable, which turns player updates back on.
        gameObject.SetActive(false);
    }

    private void OnToggleNumberVisibilityPressed()
    {
        isVisible = !isVisible;
        toggleVisabilityIcon.sprite = isVisible ? visibleIcon : invisibleIcon;
        inputField.contentType = isVisible ? TMP_InputField.ContentType.Standard : TMP_InputField.ContentType.Password;
        inputField.ForceLabelUpdate();
    }

    private void OnCloseMenuPressed()
    {
        gameObject.SetActive(false);
    }



    /// <summary>
    /// Runs for the close button and the auto-close alike, since both deactivate this object.
    /// </summary>
    private void OnDisable()
    {
        if (Player.Instance != null)
        {
            Player.Instance.updatePlayer = true;
        }
    }


    /// <summary>
    /// Downloads an image into the raw image, showing a loading line while the request runs and an
    /// error line on any non-success result.
    /// </summary>
    private IEnumerator RequestQRCode()
    {
        UnityWebRequest www = UnityWebRequestTexture.GetTexture("https://studio.example/img/logo2.png");
        webRequestState.SetText("Loading...");

        yield return www.SendWebRequest();

        if (www.result != UnityWebRequest.Result.Success)
        {
            webRequestState.SetText("Error loading. Please Refresh.");
        }
        else
        {
            webRequestState.SetText("");
            // The request came from UnityWebRequestTexture, so its handler is a
            // DownloadHandlerTexture and this cast holds.
            Texture2D texture = ((DownloadHandlerTexture)www.downloadHandler).texture;
            webRequestQRCode.texture = texture;
        }
    }
}
