using UnityEngine;
using UnityEngine.InputSystem;

public class PlayerInputErrorhandler : MonoBehaviour
{
    private PlayerInput playerInput;

    private void Start()
    {
        playerInput = GetComponent<PlayerInput>();
    }

    void OnDisable()
    {
        // Clears the actions when the object is disabled; playerInput is null if this happens before
        // Start.
        playerInput.actions = null;
    }
}
