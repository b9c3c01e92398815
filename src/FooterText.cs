/*
 * Sets this object's TextMeshPro text on Awake to a two-line footer that includes
 * Application.version.
 */
using UnityEngine;
using TMPro;

public class FooterText : MonoBehaviour
{
    void Awake()
    {
        GetComponent<TextMeshProUGUI>().text = "SIEGE WORLDS PRE-ALPHA v" + Application.version + " " + '\n' + "DEVELOPED BY NORTHWIND STUDIO & PUBLISHED BY OBRENIX";
    }
}
