/*
 * Shows a death message and fades it out: once text appears, Update starts a tween that waits 2
 * seconds, fades over 3, and then ResetText clears the text and restores full opacity.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

public class PlayerDeathMessage : MonoBehaviour
{
    [SerializeField] private TMP_Text playerDeathText;
    [SerializeField] private CanvasGroup group;

    private bool isChangingText;

    private void Awake()
    {
        ResetText();
    }


    private void Update()
    {
        if (!string.IsNullOrWhiteSpace(playerDeathText.text) && !isChangingText)
        {
            isChangingText = true;

            // Fade the message then reset
            group.DOFade(0, 3f).SetDelay(2f).OnComplete(() =>
            {
                ResetText();
            });            
        }
    }

    private void ResetText()
    {
        isChangingText = false;
        
        playerDeathText.text = "";
        group.alpha = 1f;
    }
}
