/*
 * Switches one tab button between an unselected look and a selected look, and shows the linked
 * menu only when the button is selected.
 */
using UnityEngine;
using UnityEngine.UI;

public class ControlsButtons : MonoBehaviour
{   
    [SerializeField] private Image buttonImage;
    [SerializeField] private TMPro.TMP_Text buttonText;
    [SerializeField] private Button thisButton;
    
    Color unselectedColor = new Color(0.22745098f, 0.22745098f, 0.22745098f);
    Color selectedColor = new Color(1, 0.46402725f,0);
    
    public void SetState(bool isInteractable, GameObject connectedMenu)
    {
        // Does nothing while the login screen is open.
        if (UIManager.Instance.loginScreen)
        {
            return;
        }


        // With a gamepad, interactable is left unchanged.
        if (!UsingGamepad())
        {
            thisButton.interactable = isInteractable;
        }


        // false means selected: black text, orange background and linked menu shown; true gives
        // white text on grey with the menu hidden.
        buttonText.color = isInteractable ? Color.white : Color.black;
        buttonImage.color = isInteractable ? unselectedColor: selectedColor;
        connectedMenu.SetActive(isInteractable == false);
    }

    public Button GetButton() {
        return thisButton;
    }

    private bool UsingGamepad()
    {
        return Player.Instance.GetInputHandler().UsingGamePad;
    }

    
}
