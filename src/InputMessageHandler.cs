/*
 * Replaces [[key]] placeholders in UI text with entries from either the keyboard or the gamepad
 * icon config, chosen on each call from the player's current input device; one instance is kept in
 * a static field.
 */
using System.Text.RegularExpressions;
using UnityEngine;

public class InputMessageHandler : MonoBehaviour
{
    public static InputMessageHandler Instance;

    [SerializeField] private UI_IconsConfig _keyboardConfig;
    [SerializeField] private UI_IconsConfig _joystickConfig;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            return;
        }
        // Destroy(this) removes only this component, not its GameObject, when an instance is
        // already registered.
        Destroy(this);
    }

    public string Interpolate(string input) 
    {
        var iconsConfig = Player.Instance.GetInputHandler().UsingGamePad ? _joystickConfig : _keyboardConfig;

        // \w+ matches letters, digits and underscores, so "Press [[Jump]]" passes "Jump" to
        // Replace; a null result is shown as "?".
        return Regex.Replace(input, @"\[\[(\w+)\]\]", (match) =>
        {
            var key = match.Groups[1].Value;
            var value = iconsConfig.Replace(key);
            return value != null ? value : "?";
        });
    }

}
