/*
 * One tab of the options menu. SetState(false) marks it as the current tab with black text, the
 * selected image colour and its menu shown. SetState(true) gives white text and the grey colour,
 * and hides the menu.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class OptionsButton : MonoBehaviour
{
    [SerializeField]
    private Image buttonImage;
    [SerializeField]
    private TMP_Text buttonText;
    [SerializeField]
    private Button thisButton;

    private Color unselectedColor = new Color(58f / 255f, 58f / 255f, 58f / 255f, 1f);
    /// <summary>
    /// Uses the three-argument Color constructor, so alpha defaults to 1.
    /// </summary>
    private Color selectedColor = new Color(255f / 255f, 0.4640272f, 0f / 255f);

    public void SetState(bool isInteractable, GameObject connectedMenu)
    {
        // Nothing changes while the login screen is up, including the connected menu's visibility.
        if (UIManager.Instance.loginScreen)
            return;

        //Toggle interaction state
        if (!UsingGamepad())
        {
            // While a gamepad is in use, the button's interactable flag is left as it was.
            thisButton.interactable = isInteractable;
        }

        //Grey out text + buttons and highlight if it's selected
        buttonText.color = isInteractable ? Color.white : Color.black;
        buttonImage.color = isInteractable ? unselectedColor : selectedColor;

        //When selected, show connected menu
        connectedMenu.SetActive(!isInteractable);
    }

    public Button GetButton()
    {
        return thisButton;
    }

    private bool UsingGamepad()
    {
        return Player.Instance.GetInputHandler().UsingGamePad;
    }
}
