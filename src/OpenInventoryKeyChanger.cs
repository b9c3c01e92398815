/*
 * Each frame, sets this text to the "[[Inventory]]" token and replaces it with
 * InputMessageHandler's Interpolate result.
 */
using TMPro;
using UnityEngine;

public class OpenInventoryKeyChanger : MonoBehaviour
{
    TMP_Text thisText;
    string textToShow;
    private void Awake()
    {
        thisText = GetComponent<TextMeshProUGUI>();
    }

    private void Update()
    {
        if(UIManager.Instance.Inventory.activeInHierarchy)
        {
            thisText.text = "[[Inventory]]";
           
        }

        else
        {
            thisText.text = "[[Inventory]]";
           
        }

        // The token is reset every frame because the previous frame's Interpolate result overwrote
        // it.
        textToShow = thisText.text;
        thisText.text = InputMessageHandler.Instance.Interpolate(textToShow ?? "");
    }
}
