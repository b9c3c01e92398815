/*
 * Keeps the label's authored text as a template and rewrites the label every frame through
 * InputMessageHandler, so icons follow input-device switches.
 */
using TMPro;
using UnityEngine;

public class InterpolateHelperTexts : MonoBehaviour
{
    private string textToShow;
    TextMeshProUGUI thisText;

    private void Awake()
    {
        thisText = GetComponent<TextMeshProUGUI>();
        // Captured before any rewrite; reading thisText.text later would return already-replaced
        // text with no placeholders left.
        textToShow = thisText.text;
    }

    private void Update()
    {
        thisText.text = InputMessageHandler.Instance.Interpolate(textToShow ?? "");
    }
}
