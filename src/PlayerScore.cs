/*
 * Eases the shown number toward Player.Instance.score each frame at rate 10 * deltaTime and shows
 * the rounded value, so a jump in score rolls up over a few frames.
 */
using TMPro;
using UnityEngine;

public class PlayerScore : MonoBehaviour
{
    private TextMeshProUGUI scoreText;
    private float internalScore;
    private int currentScoreValue;

    private void Awake()
    {
        scoreText = GetComponent<TextMeshProUGUI>();
    }

    // Update is called once per frame
    void Update()
    {
        internalScore = Mathf.Lerp(internalScore, Player.Instance.score, 10 * Time.deltaTime);
        currentScoreValue = Mathf.RoundToInt(internalScore);

        scoreText.text = currentScoreValue.ToString();
    }
}
