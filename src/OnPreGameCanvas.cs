/*
 * When enabled outside the login screen, pauses player updates, turns off "PlayerUI" shadow
 * casting, unlocks the cursor and raises the equipped skin's SkinActiveEvent if it has listeners.
 * The back button hides this interface by the object's name. Both the back button and disabling
 * call UpdatePlayerOnMenuClose and restore shadows.
 */
using UnityEngine;
using UnityEngine.UI;

public class OnPreGameCanvas : MonoBehaviour
{
    [SerializeField]
    private Button backButton;
    private void Start()
    {
        backButton.onClick.AddListener(CloseMenu);
    }

    private void OnEnable()
    {
        if (Player.Instance != null && !UIManager.Instance.loginScreen)
        {
            Player.Instance.updatePlayer = false;
            Player.Instance.OnlyCastPlayerShadows(false, "PlayerUI");
            Player.Instance.LockCursor(false);
            Player.Instance.PlayerEntity.CurrentlyEquippedSkin.SkinActiveEvent?.Invoke();
        }
    }

    private void CloseMenu()
    {
        UIManager.Instance.hideInterface(gameObject.name);
        Player.Instance.UpdatePlayerOnMenuClose();
        Player.Instance.OnlyCastPlayerShadows(true, "PlayerUI");
    }

    private void OnDisable()
    {
        // Skips restoring when the object is disabled because the scene is unloading.
        if (gameObject.scene.isLoaded)
        {
            if (Player.Instance != null && !UIManager.Instance.loginScreen)
            {
                Player.Instance.UpdatePlayerOnMenuClose();
                Player.Instance.OnlyCastPlayerShadows(true, "PlayerUI");
            }
        }
    }
}
