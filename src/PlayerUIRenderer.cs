/*
 * Keeps a camera disabled and renders it by hand each fixed step, only while the inventory, bank
 * vault or character select canvas is active. The same step also recomputes the client's
 * underwater effect flag.
 */
using UnityEngine;
using UnityEngine.Rendering.Universal;

public class PlayerUIRenderer : MonoBehaviour
{
    private Camera cam;
    private GameObject inventoryCanvas;
    private GameObject bankVaultCanvas;

    private void Awake()
    {
        cam = GetComponent<Camera>();
    }
    // Start is called before the first frame update
    void Start()
    {
        inventoryCanvas = UIManager.Instance.Inventory;
        bankVaultCanvas = UIManager.Instance.BankVaultCanvas;
        cam.enabled = false;
    }

    private void FixedUpdate()
    {
        // The flag is cleared first and set again only while the player is under water, so leaving
        // the water turns it off on the next step.
        Client.Instance.UnderWaterEffectEnabled = false;
        if (CharacterRenderMenusOpen())
        {
            cam.Render();
        }

        if (Client.Instance.CheckIfPlayerIsUnderWater())
        {
            Client.Instance.UnderWaterEffectEnabled = true;
        }
    }

    bool CharacterRenderMenusOpen()
    {
        return inventoryCanvas.activeInHierarchy || bankVaultCanvas.activeInHierarchy ||
               UIManager.Instance.CharacterSelectCanvas.activeInHierarchy;
    }

    public bool CharacterSelectCanvasOpen()
    {
        return UIManager.Instance.CharacterSelectCanvas.activeInHierarchy;
    }

    public Camera GetCamera()
    {
        return cam;
    }
}
