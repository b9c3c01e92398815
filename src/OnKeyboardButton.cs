using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/* Description: This script is used on each of the On-Screen keyboard buttons to handle special keys, etc.
 *              This script needs to go on every desired button of the On-Screen Keyboard, along with a text box/canvas with text for each key. */
public class OnKeyboardButton : MonoBehaviour, ISelectHandler, IDeselectHandler
{
    /// <summary>
    /// The CapitalizeCharacters setter rewrites key in upper or lower case, so the case typed in
    /// the inspector is not kept.
    /// </summary>
    public string key; //text to display for the key
    public string altKey; //alt symbol for the key
    
    private TextMeshProUGUI buttonText;
    private Button thisButton;

    Color defaultTextColor = new Color(0.6431373f, 0.6431373f, 0.6431373f, 1.0f);

    [SerializeField]
    private bool isSymbolsKey; //check if symbols key
    [SerializeField]
    private bool isEnterKey; //check if enter key
    [SerializeField]
    private bool isDeleteKey; //check if delete key
    [SerializeField]
    private bool isShiftKey; //check if shift key
    [SerializeField]
    private bool isSpaceKey; //check if space key

    private bool _switchToSymbols; //Use encapsulation and backing fields
    /// <summary>
    /// The setter also updates the label: altKey when true, key when false.
    /// </summary>
    public bool SwitchToSymbols
    {
        get {
            return _switchToSymbols; 
        }

        set {
            _switchToSymbols = value;
            
            if (_switchToSymbols == true)
            {
                buttonText.text = altKey;
            }
            else
            {
                buttonText.text = key;
            }
        }
    }

    private bool _capitalizeCharacters; //Use encapsulation and backing fields
    public bool CapitalizeCharacters
    {
        get {
            return _capitalizeCharacters; 
        }

        set
        {
            _capitalizeCharacters = value;
            // Special keys, and letter keys currently showing symbols, keep their label. Only
            // plain letter keys change case.
            if (!IsSymbolsKeys())
            {
                if (_capitalizeCharacters == true)
                {
                    key = key.ToUpper();
                    buttonText.text = key.ToUpper();
                }
                else
                {
                    key = key.ToLower();
                    buttonText.text = key.ToLower();
                }
            }
        }
    }

    /// <summary>
    /// True for every special key, and also for a letter key while it shows its symbol.
    /// </summary>
    bool IsSymbolsKeys()
    {
        return SwitchToSymbols || isEnterKey || isDeleteKey || isSpaceKey || isSymbolsKey || isShiftKey;
    }

    /// <summary>
    /// buttonText must be fetched before CapitalizeCharacters is set, because that setter writes to
    /// it.
    /// </summary>
    private void Awake() 
    {
        buttonText = GetComponentInChildren<TextMeshProUGUI>();
        thisButton = GetComponent<Button>();

        CapitalizeCharacters = false;

        if (!IsSymbolsKeys())
        {
            buttonText.text = key.ToLower();
        }
        else
        {
            buttonText.text = key;
        }
    }

    /// <summary>
    /// Listeners are added in Start rather than Awake because they read OnScreenKeyboard.Instance,
    /// which is set in the keyboard's own Awake.
    /// </summary>
    private void Start()
    {
        //all regular letter keys:
        if (!IsSymbolsKeys())
        {
            thisButton.onClick.AddListener(TypeLetter); //assign all letter keys to type a letter
        }

        //only run this check for special keys
        if (isEnterKey)
        {
            thisButton.onClick.AddListener(CloseKeyboard); //assign this key to close keyboard
        }

        if (isSymbolsKey)
        {
            thisButton.onClick.AddListener(OnScreenKeyboard.Instance.ToggleSymbols); //assign this key to toggle symbols
        }

        if (isDeleteKey)
        {   
            thisButton.onClick.AddListener(OnScreenKeyboard.Instance.DeleteLetter); //assign delete key to delete letters
        }

        if (isShiftKey)
        {
            thisButton.onClick.AddListener(OnScreenKeyboard.Instance.ToggleCapitalization); //assign shift key to capitalize
        }

        if (isSpaceKey) 
        {
            thisButton.onClick.AddListener(OnScreenKeyboard.Instance.InsertSpace); //assign space key to space character
        }
    }

    private void TypeLetter()
    {
        OnScreenKeyboard.Instance.TypeLetter(SwitchToSymbols ? altKey : key); //type letter on button click if not a special key, if special key type its symbol
    }

    //TOGGLE SYMBOLS

    public void ToggleSymbols()
    {
        SwitchToSymbols = !SwitchToSymbols; //toggle symbols/alphabets on specific key, useful if you want a key to NOT toggle all other keys 
    }

    //TOGGLE CAPITALIZE CHARACTERS

    public void ToggleCapitalization()
    {
        CapitalizeCharacters = !CapitalizeCharacters; //toggle capitilise characters on specific key, useful if you want a key to NOT toggle all other keys 
    }

    //CLOSE KEYBOARD

    private void CloseKeyboard()
    {
        StartCoroutine(OnScreenKeyboard.Instance.CloseKeyboardRoutine()); //close keyboard
    }

    //HIGHLIGHTABLE KEYS

    public void OnSelect(BaseEventData eventData)
    {
        // Copies the Button's selected tint onto the label. Deselect restores the fixed grey
        // (164/255 per channel).
        buttonText.color = thisButton.colors.selectedColor; //highlight button text
    }

    public void OnDeselect(BaseEventData eventData) //dehighlight button text
    {
        buttonText.color = defaultTextColor;
    }
}
