/*
 * Fills one per-player stats row: SetData renames the row's GameObject after the player and writes
 * the name and three integer counters into its four text labels.
 */
using UnityEngine;
using TMPro;

public class InGameStats : MonoBehaviour
{
    [SerializeField] private TMP_Text playerName;
    [SerializeField] private TMP_Text playerDamage;
    [SerializeField] private TMP_Text playerHeadshots;
    [SerializeField] private TMP_Text playerKills;

    public void SetData(string playerName, int playerDamage, int playerHeadshots, int playerKills)
    {
        // Gives each row a distinct hierarchy name, e.g. player "Alpha" yields
        // "Alpha_InGameStats".
        this.name = playerName + "_InGameStats";
        this.playerName.SetText(playerName);
        this.playerDamage.SetText($"{playerDamage}");
        this.playerHeadshots.SetText($"{playerHeadshots}");
        this.playerKills.SetText($"{playerKills}");
    }
}
