/*
 * Publishes itself as Instance in Awake and shows score changes as pooled floating text, while
 * scoreText is only set to 0 at Start. isAddingPoints records whether the last message was a gain
 * or a loss.
 */
using UnityEngine;
using TMPro;

public class ScoreManager : MonoBehaviour
{
    public static ScoreManager Instance;

    [SerializeField] private TextMeshProUGUI scoreText;

    [System.NonSerialized] public bool isAddingPoints;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        scoreText.text = 0.ToString();
    }

    public void AddPoints(int scoreToAdd)
    {
        isAddingPoints = true;
        Pooler.Instance.SpawnFloatingText("+" + scoreToAdd, Color.yellow);
    }

    public void RemovePoints(int scoreToRemove)
    {
        isAddingPoints = false;
        Pooler.Instance.SpawnFloatingText("" + scoreToRemove, Color.red);
    }

    public void AddHeadShotMessage()
    {
        isAddingPoints = true;
        Pooler.Instance.SpawnFloatingText("HEADSHOT!", Color.yellow);
    }
}
