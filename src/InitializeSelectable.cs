/*
 * Sets UI focus each time the object is enabled: a coroutine waits one frame, then selects the
 * configured Selectable if the player is on a gamepad, or clears the selection for mouse and
 * keyboard.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// It will select the GameObject when enabled, so you can control in the gamepad
/// </summary>
public class InitializeSelectable : MonoBehaviour 
{
    [SerializeField] private Selectable initialSelected;

    private void OnEnable()
    {
        StartCoroutine(WaitThenSelectRoutine());
    }

    public IEnumerator WaitThenSelectRoutine()
    {
        // Yields one frame so the selection is made after this frame's enable calls have run.
        yield return null;

        if (Player.Instance.GetInputHandler().UsingGamePad)
        {
            try
            {
                // Clearing first makes the next call a real change, so the target receives
                // OnSelect even if it was already selected.
                EventSystem.current.SetSelectedGameObject(null);
                EventSystem.current.SetSelectedGameObject(initialSelected.gameObject);
            }
            catch
            {
                // Reached when initialSelected is unassigned; the error carries this object's name
                // so the misconfigured object can be found.
                Debug.LogError("I AM NOT ASSIGNED" + gameObject.name);
            }
        }
        else
        {
            EventSystem.current.SetSelectedGameObject(null);
        }
            
    }
    
}
