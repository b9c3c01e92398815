/*
 * Shows a single stat string in its assigned TMP text.
 */
using TMPro;
using UnityEngine;

public class PlayerStats : MonoBehaviour
{
    [SerializeField]
    private TMP_Text statText;

    public void SetStat(string statValue)
    {
        statText.SetText(statValue); 
    }
}
