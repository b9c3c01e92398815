using UnityEngine;
using UnityEngine.InputSystem;

public class PlayerInputErrorhandler : MonoBehaviour
{
    private PlayerInput Input;

    private void Start()
    {
        Input = GetComponent<PlayerInput>();
    }

    void OnDisable()
    {
        // Clears the actions when the object is disabled; Input is null if this happens before
        // Start.
        Input.actions = null;
    }
}
