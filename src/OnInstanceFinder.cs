/*
 * While this menu is enabled outside the login screen, player updates stop, "PlayerUI" shadow
 * casting is switched off and the cursor unlocks. The back button or disabling the object undoes
 * this through UpdatePlayerOnMenuClose and turns the shadows back on.
 */
using UnityEngine;
using UnityEngine.UI;

public class OnInstanceFinder : MonoBehaviour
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
        }
    }

    private void CloseMenu()
    {
        if (Player.Instance != null)
        {
            UIManager.Instance.hideInterface(gameObject.name);
            Player.Instance.UpdatePlayerOnMenuClose();
            Player.Instance.OnlyCastPlayerShadows(true, "PlayerUI");
        }
    }

    private void OnDisable()
    {
        // Skips restoring when the object is disabled because its scene is unloading.
        if (gameObject.scene.isLoaded)
        {
            if (!UIManager.Instance.loginScreen)
            {
                if (Player.Instance != null)
                {
                    Player.Instance.UpdatePlayerOnMenuClose();
                    Player.Instance.OnlyCastPlayerShadows(true, "PlayerUI");
                }

            }
        }   
    }    
}
