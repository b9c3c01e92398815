/*
 * Each time the canvas is enabled, the bank vault contents are refreshed, and the player canvases
 * are disabled unless the login screen is showing.
 */
using UnityEngine;

public class BankVaultCanvas : MonoBehaviour
{
    private void OnEnable()
    {
		InventoryManager.Instance.bankVaultRefresh();

        if (!UIManager.Instance.getInterface<GameObject>("LoginScreen").activeInHierarchy)
            UIManager.Instance.DisablePlayerCanvasesOnBankVaultOpen();
    }

    private void OnDisable()
    {
    }
}
