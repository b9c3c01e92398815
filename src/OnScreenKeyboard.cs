using System.Collections;
using TMPro;
using UnityEngine;

/// <summary>
/// One keyboard drives every OnKeyboardButton. word holds the typed text and is copied into
/// currentInputField after each letter or delete.
/// </summary>
public class OnScreenKeyboard : MonoBehaviour
{
    public static OnScreenKeyboard Instance; //singleton
    [System.NonSerialized]
    public TMP_InputField currentInputField; //current input field
    [System.NonSerialized]
    public string word; //the word being typed
    [System.NonSerialized]
    public string completedWord;
    [System.NonSerialized]
    public bool isPassWordField; //bool to check for password input fields

    OnKeyboardButton[] keyboardButtons; //to get all keyboard buttons when needed

    [System.NonSerialized]
    public Animator keyboardAnimator;  //controller animator for open / close animations

    private void Awake() //get keyboard animator and other components
    {
        Instance = this; //singleton instance

        // Collected once. FindObjectsOfType skips inactive objects, so keys inactive at this point
        // never receive shift or symbol toggles.
        keyboardButtons = FindObjectsOfType<OnKeyboardButton>();

        // The Animator must sit on the first child.
        keyboardAnimator = transform.GetChild(0).GetComponent<Animator>();
    }

    //CAPITALIZE ALL CHARACTERS

    public void ToggleCapitalization()
    {
        foreach (OnKeyboardButton key in keyboardButtons)
        {
            key.ToggleCapitalization(); //toggle the capitilise characters on all keys
        }
    }

    public void ToggleSymbols()
    {
        foreach (OnKeyboardButton key in keyboardButtons)
        {
            key.ToggleSymbols(); //toggle symbols on all keys to ON/OFF
        }
    }

    //CLOSES THE KEYBOARD

    public IEnumerator CloseKeyboardRoutine()
    {
        // The typed word is committed to the field before the chat check, so the chat branch reads
        // what was typed.
        keyboardAnimator.SetBool("CloseKeyboard", true);
        completedWord = word;
        currentInputField.text = completedWord;

        if (currentInputField == UIManager.Instance.ChatInputField)
        {
            // Sends only non-empty chat shorter than 250 characters. Longer text is dropped when
            // the chat field is cleared below.
            if (UIManager.Instance.ChatInputField.text != "" && UIManager.Instance.ChatInputField.text.Length < 250)
            { 
                PacketManager.sendChatMessage(UIManager.Instance.ChatInputField.text);
                UIManager.Instance.ChatInputField.text = "";
            }           
        
        }

        // State is reset straight away. The interface is hidden only after 0.3 s, which leaves
        // time for the close animation.
        currentInputField = null;
        Instance.word = null;
        SetSelectableOnKeyboardClose();


        UIManager.Instance.ChatInputField.text = "";
        UIManager.Instance.ChatBox.UsingChatBox = false;

        yield return new WaitForSeconds(0.3f);

        UIManager.Instance.hideInterface("OnScreenKeyboard");
    }

    //INSERT SPACE BETWEEN WORDS

    public void InsertSpace()
    {
        word += ' ';
    }

    /// <summary>
    /// Focuses the login button on the login screen, or the register button when the create-account
    /// menu is open. In game, it returns player control unless the crypto wallet menu is open.
    /// </summary>
    void SetSelectableOnKeyboardClose()
    {
        if (UIManager.Instance.loginScreen)
        {
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(UIManager.Instance.LoginButton);
        }

        if (!UIManager.Instance.loginScreen && !UIManager.Instance.CryptoWalletMenu.activeInHierarchy)
        {
            Player.Instance.UpdatePlayerOnMenuClose();
        }

        if (UIManager.Instance.CreateAccountMenu.activeInHierarchy)
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(UIManager.Instance.CreateAccountRegisterButton.gameObject);
    }

    //TYPE

    public void TypeLetter(string letter)
    {
        word += letter;
        currentInputField.text = word; //set text in the text box to be the new word
    }

    //DELETE

    public void DeleteLetter()
    {
        // An empty word is left unchanged.
        if (word.Length > 0)
        {
            word = word.Substring(0, word.Length - 1);
            currentInputField.text = word;
        }
    }
}
