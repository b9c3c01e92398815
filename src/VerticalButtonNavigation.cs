/*
 * Sets explicit gamepad navigation for one button from its place among its siblings, once in
 * Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class VerticalButtonNavigation : MonoBehaviour
{
    [SerializeField] private bool isCharacterSelectionButton;
    [SerializeField, NaughtyAttributes.ShowIf(nameof(isCharacterSelectionButton))] private Selectable playButton;
    Selectable selectable;
    Navigation selectableNav;
    private void Awake()
    {
        selectable = GetComponent<Selectable>();
        selectableNav = selectable.navigation;
        SetNavigation();
    }

    private void SetNavigation()
    {
        selectableNav.mode = Navigation.Mode.Explicit;

        int childIndex = transform.GetSiblingIndex();
        int maxIndex = transform.parent.childCount - 1;

        // With three siblings, index 1 goes up to 0 and down to 2. The first has no up link and
        // the last has no down link.
        if (childIndex != 0)
        {
            selectableNav.selectOnUp = transform.parent.GetChild(childIndex - 1).GetComponent<Selectable>();
        }
        if (childIndex != maxIndex)
        {
            selectableNav.selectOnDown = transform.parent.GetChild(childIndex + 1).GetComponent<Selectable>();
        }

        selectableNav.selectOnLeft = null;
        // Only character selection buttons link right, to the play button.
        selectableNav.selectOnRight = isCharacterSelectionButton ? playButton : null;

        selectable.navigation = selectableNav;
    }
}
