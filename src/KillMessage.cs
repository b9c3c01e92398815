/*
 * Animates a kill text each time its object is enabled: it shrinks from startingScale to normal
 * size in 0.15s, then after a 0.25s pause fades out over 0.25s and deactivates itself, ready to be
 * enabled again.
 */
using TMPro;
using UnityEngine;
using DG.Tweening;

public class KillMessage : MonoBehaviour
{
    private TMP_Text text;
    private Color normalColor;
    private Color fadeOutColor;

    public float startingScale = 5f;

    private void Awake()
    {
        text = gameObject.GetComponent<TMP_Text>();
        // Colours are captured once from the authored text; OnEnable restores normalColor because
        // the previous fade left alpha at 0.
        normalColor = text.color;
        fadeOutColor = text.color;
        fadeOutColor.a = 0;
    }

    private void OnEnable()
    {
        text.color = normalColor;
        // With the default of 5, the text starts at five times its normal size.
        gameObject.transform.localScale = Vector3.one * startingScale;
        
        transform.DOScale(Vector3.one, 0.15f).SetEase(Ease.OutExpo).OnComplete(() =>
        {
            FadeOut();
        });
    }

    public void SetText(string message)
    {
        text.text = message;
    }

    private void FadeOut()
    {
        text.DOFade(0f, 0.25f).SetDelay(0.25f).SetEase(Ease.Linear).OnComplete(() =>
        {
            DisableObject();
        });
    }

    private void DisableObject()
    {
        gameObject.SetActive(false);
    }
}
