/*
 * On enable, hides the faded background and heading while the bank vault canvas is active and
 * shows them otherwise. On disable, it asks the weapon stats manager, if there is one, to hide.
 */
using UnityEngine;
using UnityEngine.UI;

public class OnInventoryEnable : MonoBehaviour
{
    [SerializeField]
    private Image fadedBackground;

    [SerializeField]
    private GameObject HeadingContainer;

    private void OnEnable()
    {
        if (gameObject.scene.isLoaded)
        {
            Color c = fadedBackground.color;

            if (UIManager.Instance.BankVaultCanvas.activeInHierarchy)
            {
                c.a = 0.0f;
                HeadingContainer.SetActive(false);
            }
            else
            {
                // Nearly opaque, at about 0.957 alpha.
                c.a = 0.9568627f;
                HeadingContainer.SetActive(true);
            }

            fadedBackground.color = c;
        }
    }

    private void OnDisable()
    {
        UIManager.Instance.WeaponStatsManager?.HideCall();
    }
}
