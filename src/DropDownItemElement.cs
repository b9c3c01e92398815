/*
 * Turns a dropdown entry's text black while the pointer is over it or it holds UI selection, and
 * white again on exit or deselection, so mouse and gamepad share one highlight.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class DropDownItemElement : MonoBehaviour, ISelectHandler, IDeselectHandler, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField] private TMP_Text itemText;

    public void OnPointerEnter(PointerEventData eventData)
    {
        OnEnter();
    }

    public void OnSelect(BaseEventData eventData)
    {
        OnEnter();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        OnExit();
    }

    public void OnDeselect(BaseEventData eventData)
    {
        OnExit();
    }

    private void OnEnter()
    {
        itemText.color = Color.black;
    }

    /// <summary>
    /// Pointer and selection are not tracked separately, so a pointer exit turns the text white
    /// even while the item stays selected.
    /// </summary>
    private void OnExit()
    {
        itemText.color = Color.white;
    }
}
