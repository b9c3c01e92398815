/*
 * Asset that maps ids to display text, such as rich-text control prompts. Replace scans the list
 * and uses the first entry whose Id matches. On a gamepad it returns Value for Xbox controllers
 * and PSValue for other gamepads. Otherwise it returns the action's binding in bold orange, or
 * Value in orange. An unknown id logs an error and returns "?".
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;

[CreateAssetMenu(menuName = "Lantavio/ReplacementConfig")]
public class UI_IconsConfig : ScriptableObject
{
    [Serializable]
    private class Replacement
    {
        public string Id;
        public string Value;
        public string PSValue;
        public InputActionReference ActionReference;
    }

    [SerializeField]
    private Replacement[] replacements;

    public string Replace(string id)
    {
        foreach (var replacement in replacements)
        {
            if (replacement.Id == id)
            {
                var controller = Player.Instance.GetInputHandler();

                if(controller.UsingGamePad)
                {
                    return (controller.IsXboxController ? replacement.Value : replacement.PSValue);
                }

                // if using keyboard
                if (replacement.ActionReference != null)
                {
                    // The binding string is read at call time, so rebinding is reflected in the
                    // next Replace.
                    return "<color=#FF7600><b>" + replacement.ActionReference.action.GetBindingDisplayString() + "</b></color>";
                }
                return "<color=#FF7600>" + replacement.Value + "</color>";
            }
        }
        Debug.LogError($"No replacement found for {id}", this);
        return "?";
    }
}
