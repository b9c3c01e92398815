/*
 * Passes sufix plus index to ActionButton.ButtonPressed, then raises index, so calls send
 * successive names.
 */
using NaughtyAttributes;
using UnityEngine;

public class CharButtonPressed : MonoBehaviour
{
    public string sufix = "Character_";
    public int index = 0;

    [Button("GetChar")]
    public void GetChar()
    {
        ActionButton.ButtonPressed(sufix + $"{index}");
        index++;
    }
}
