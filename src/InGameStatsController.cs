/*
 * Shows match-level state: SetData formats the lives count and wave number into their two labels,
 * e.g. 3 lives and wave 5 give "Lives Remaining: 3" and "Current Wave: 5".
 */
using UnityEngine;
using TMPro;

public class InGameStatsController : MonoBehaviour
{
    [SerializeField] private TMP_Text livesRemainingText;
    [SerializeField] private TMP_Text currentWaveText;

    public Transform PlayerStatsParent;
    public InGameStats InGameStatsPrefab;

    public void SetData(int livesRemaining, int currentWave)
    {
        livesRemainingText.SetText($"Lives Remaining: {livesRemaining}");
        currentWaveText.SetText($"Current Wave: {currentWave}");
    }
}
