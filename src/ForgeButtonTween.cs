using DG.Tweening;
using UnityEngine;

public class ForgeButtonTween : MonoBehaviour
{
    /// <summary>
    /// This script assumes the object will be positioned to the left once
    /// the game object is disabled
    /// </summary>
    
    //Resting x-axis point after the animation has completed
    private const float anchoredRestingPosition = 0;
    private RectTransform trans => transform as RectTransform;
    private void OnEnable()
    {
        Vector2 currentAnchored = trans.anchoredPosition;
        // Always starts far off to the left, then slides to x 0 each time the object is enabled.
        currentAnchored.x = -2000;
        trans.anchoredPosition = currentAnchored;
        // SetUpdate(true) lets the tween play even when Time.timeScale is 0.
        trans.DOAnchorPosX(anchoredRestingPosition, 0.3f).SetEase(Ease.OutBack).SetUpdate(true);
    }
    
    
}
