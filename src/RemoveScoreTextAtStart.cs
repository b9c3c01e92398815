/*
 * Clears the TextMeshProUGUI on the same GameObject when it wakes, before any Start runs.
 */
using UnityEngine;
using TMPro;

public class RemoveScoreTextAtStart : MonoBehaviour
{
    TextMeshProUGUI thisText;

    void Awake()
    {
        thisText = GetComponent<TextMeshProUGUI>();
        
        thisText.text = "";
    }
}
