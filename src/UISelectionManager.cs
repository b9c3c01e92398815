/*
 * Keeps a UI element selected for play without a mouse or with a gamepad. Whenever nothing valid
 * is selected, it selects the first active, interactable Selectable under this object in hierarchy
 * order, skipping input fields.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UISelectionManager : MonoBehaviour
{
    private readonly List<Selectable> _selectables = new List<Selectable>();

    private void Update()
    {
        if (ShouldRestoreSelection())
        {
            RestoreSelection();
        }
    }

    private void RestoreSelection()
    {
        // The list is reused on every call, and inactive children are left out.
        gameObject.GetComponentsInChildren(false, _selectables); // Caches the result in _selectables
        foreach (Selectable selectable in _selectables)
        {
            // Input fields are never auto-selected.
            if (selectable is TMPro.TMP_InputField)
                continue;
            
            if (selectable.isActiveAndEnabled && selectable.interactable)
            {
                selectable.Select();
                return;
            }
        }
    }

    private static bool ShouldRestoreSelection()
    {
        if (HasValidSelection())
        {
            return false;
        }

        // Selection is restored only when no mouse is present or the gamepad is in use, since
        // IsAnyJoinedButtonDown returns false.
        return !Input.mousePresent || Player.Instance.GetInputHandler().UsingGamePad || IsAnyJoinedButtonDown();
    }

    private static bool HasValidSelection()
    {
        var currentSelected = EventSystem.current.currentSelectedGameObject;
        // A selection stays valid only while it is active, has a Selectable and is interactable.
        return currentSelected != null && currentSelected.activeInHierarchy &&
               currentSelected.TryGetComponent(out Selectable selectable) && selectable.interactable;
    }

    private static bool IsAnyJoinedButtonDown()
    {
        return false;
    }
}
