using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// When a gamepad is in use, scrolls the parent ScrollRect vertically to a selected element. Mouse
/// selection leaves the scroll position alone.
/// </summary>
public class MoveScrollRect : MonoBehaviour, ISelectHandler
{
    /// <summary> Only Assign in inspector if the relationship is inactive. </summary>
    [Header("Only Assign in the inspector if the relationship is inactive.")]
    [SerializeField] private ScrollRect scrollRect;

    private void Awake()
    {
        // Cache variables on awake.
        if (scrollRect == null)
            scrollRect = GetComponentInParent<ScrollRect>();
    }

    public void OnSelect(BaseEventData eventData)
    {
        // Check for null.
        if (!scrollRect)
        {
            Debug.LogError("Could not find ScrollRect");
            return;
        }

        if (Player.Instance.GetInputHandler().UsingGamePad)
        {
            var content = scrollRect.content;

            // Rebuilds layouts first so the content and item positions read below are current for
            // this frame.
            Canvas.ForceUpdateCanvases();

            // Store x position.
            var contentX = content.anchoredPosition.x;

            // Offset the content position.
            var pointerPos = content.position;
            pointerPos.y -= 35;

            // Initialize and calculate new position.
            var newPosition = (Vector2)scrollRect.transform.InverseTransformPoint(pointerPos)
                            - (Vector2)scrollRect.transform.InverseTransformPoint(transform.position);

            // Restore x position.
            newPosition.x = contentX;
            content.anchoredPosition = newPosition;
        }
    }
}
