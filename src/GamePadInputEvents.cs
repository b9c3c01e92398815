/*
 * Routes gamepad input into the UI and into aim assist. While the inventory is open and the player
 * is not being updated, Update passes the InputHandler's submit, release and drop flags to the
 * inventory, equipment or bank-vault slot that the EventSystem has selected, and clears each flag
 * so it acts once. Otherwise Update reselects a control whenever the most recently opened canvas
 * changes, and turns the swap-weapon key into a click on inventory slot 18. LateUpdate
 * sphere-casts from the camera while aiming with aim assist on, keeps living enemies that world
 * geometry does not hide, and steers the camera toward the best-aligned one. Enabling and
 * disabling the component switches the UIManager's gamepad input blockers.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GamePadInputEvents : MonoBehaviour
{
    public static GamePadInputEvents Instance;

    private Camera mainCam;

    /// <summary>
    /// This is the sphere-cast radius in world units used by AimAssist.
    /// </summary>
    private const float radius = 0.75f;
    /// <summary>
    /// A shared non-allocating hit buffer, so a single cast reports at most 10 enemies.
    /// </summary>
    private readonly RaycastHit[] _aimAssistEnemyHits = new RaycastHit[10];

    [SerializeField] private LayerMask enemyMask;
    [SerializeField] private LayerMask worldMask;

    private InputHandler inputHandler;
    private string cachedFocusedCanvasName;

    private void Awake()
    {
        Instance = this;
        mainCam = Camera.main;
    }

    private void OnEnable()
    {
        // The blockers are switched on before the early returns below, so they activate even when
        // selection setup is skipped.
        for (int i = 0; i < UIManager.Instance.GamePadInputBlockers.Length; i++)
        {
            UIManager.Instance.GamePadInputBlockers[i].SetActive(true);
        }

        if (!gameObject.scene.isLoaded) return;
        // When either return is taken, inputHandler stays null and Update fetches it later.
        if (UIManager.Instance.getInterface<GameObject>("LoginScreen").activeInHierarchy) return;
        
        SetSelectionForFocusedCanvas();
        inputHandler = Player.Instance.GetInputHandler();
    }

    private void OnDisable()
    {
        // When the scene is not flagged as loaded, nothing is deactivated.
        if (!gameObject.scene.isLoaded) return;
        
        for (int i = 0; i < UIManager.Instance.GamePadInputBlockers.Length; i++)
        {
            UIManager.Instance.GamePadInputBlockers[i].SetActive(false);
        }

        // The on-screen keyboard is hidden together with the blockers when gamepad input turns
        // off.
        if (UIManager.Instance.OnScreenKeyboardGO.activeInHierarchy)
        {
            UIManager.Instance.OnScreenKeyboardGO.SetActive(false);
        }
    }

    void Update() {
        // Enabled on the login screen, OnEnable returned before taking the input handler.
        inputHandler ??= Player.Instance.GetInputHandler();

        // Inventory mode needs both updatePlayer false and the inventory open. Bank-vault handling
        // then runs after inventory handling, so it only sees flags that an inventory slot did not
        // consume.
        if (!Player.Instance.updatePlayer && UIManager.Instance.Inventory.activeInHierarchy)
        {
            InventoryEvents();
            
            if (UIManager.Instance.BankVaultCanvas.activeInHierarchy)
            {
                BankVaultEvents();
            }
        }
        else
        {
            // The cached name makes reselection run once per canvas change, not every frame. It
            // starts null, so the first frame outside inventory mode reselects if a canvas name is
            // set.
            if (cachedFocusedCanvasName != UIManager.Instance.MostRecentCanvasOpenedName)
            {
                cachedFocusedCanvasName = UIManager.Instance.MostRecentCanvasOpenedName;
                SetSelectionForFocusedCanvas();
            }

            if (inputHandler.SwapWeaponKeyPressed)
            {
                // The flag is cleared before sending, so one press yields one click packet for
                // slot 18.
                inputHandler.SwapWeaponKeyPressed = false;
                PacketManager.sendClickItem(InventoryManager.Instance.inventoryItems[18], 18);
            }
        }
    }

    private void SetSelectionForFocusedCanvas()
    {
       // Because the selection is cleared first, the null check below always passes, and the
       // canvas's InitializeSelectable routine runs whenever that component exists. The routine is
       // started on this component, so it stops if this object is disabled.
       EventSystem.current.SetSelectedGameObject(null);
       
       string canvasName = UIManager.Instance.MostRecentCanvasOpenedName;

            if (EventSystem.current.currentSelectedGameObject == null)
            {
                // The canvas is looked up by the recorded name. A canvas without
                // InitializeSelectable is left with nothing selected.
                InitializeSelectable selectable = UIManager.Instance.getInterface<GameObject>(canvasName).GetComponent<InitializeSelectable>();
                if (selectable != null)
                {
                    StartCoroutine(selectable.WaitThenSelectRoutine());
                }
            }
    }

    void InventoryEvents()
    {
        GameObject selectedObject = EventSystem.current.currentSelectedGameObject;
        if (selectedObject != null && selectedObject.GetComponent<InventoryItemEvents>() != null)
        {
            InventoryItemEvents inventoryItemEvents = EventSystem.current.currentSelectedGameObject.GetComponent<InventoryItemEvents>();

            // Each flag is reset as soon as it is handled, so a single press triggers one OnClick
            // rather than one per frame.
            if (inputHandler.UI_Submit)
            {
                inputHandler.UI_Submit = false;
                inventoryItemEvents.OnClick();
            }

            if (inputHandler.UI_Submit_Released)
            {
                inputHandler.UI_Submit_Released = false;
                // OnClickUp receives the slot's own screen position, projected through the camera
                // cached in Awake, in place of a pointer position.
                Vector3 screenPos = mainCam.WorldToScreenPoint(inventoryItemEvents.gameObject.transform.position);
                inventoryItemEvents.OnClickUp(screenPos);
            }

            if (inputHandler.UI_Drop_Item)
            {
                inputHandler.UI_Drop_Item = false;
                    Debug.LogError( "Dropping Item!" );
                inventoryItemEvents.GamepadDropEvent();
            }
        }

        // Equipment slots get press and release but no drop, and their OnClickUp takes no
        // position.
        if (selectedObject != null && EventSystem.current.currentSelectedGameObject.GetComponent<EquipmentItemEvents>() != null)
        {
            EquipmentItemEvents equipmentItemEvents = EventSystem.current.currentSelectedGameObject.GetComponent<EquipmentItemEvents>();

            if (inputHandler.UI_Submit)
            {
                inputHandler.UI_Submit = false;
                equipmentItemEvents.OnClick();
            }

            if (inputHandler.UI_Submit_Released)
            {
                inputHandler.UI_Submit_Released = false;
                equipmentItemEvents.OnClickUp();
            }
        }
    }

    void BankVaultEvents()
    {
        if (EventSystem.current.currentSelectedGameObject != null && EventSystem.current.currentSelectedGameObject.GetComponent<BankVaultItemEvents>() != null)
        {
            BankVaultItemEvents bankItemEvents = EventSystem.current.currentSelectedGameObject.GetComponent<BankVaultItemEvents>();

            if (inputHandler.UI_Submit)
            {
                inputHandler.UI_Submit = false;
                bankItemEvents.OnClick();
            }

            if (inputHandler.UI_Submit_Released)
            {
                inputHandler.UI_Submit_Released = false;
                Vector3 screenPos = mainCam.WorldToScreenPoint(bankItemEvents.gameObject.transform.position);
                bankItemEvents.OnClickUp(screenPos);
            }
        }

    }

    private void LateUpdate()
    {

        // Without aiming, or with the setting off, the camera takes the plain SetRotation path.
        if (Player.Instance.IsAiming && SettingsMenu.Instance.ToggleAimAssist)
        {
            AimAssist();
        }
        else
        {
          Player.Instance.cameraController.SetRotation(); 
        }
    }

    /// <summary>
    /// Keeps the first numHits buffer entries whose root NPC is not dead and that no worldMask
    /// collider blocks from the camera. It orders them by how closely they lie to the camera's
    /// forward direction (dot product, highest first), then by distance. Example: a hit straight
    /// ahead scores 1 and outranks one 30 degrees off, which scores about 0.87.
    /// </summary>
    private List<RaycastHit> GetEnemiesInLineOfSight(Transform cam, int numHits)
    {
        List<RaycastHit> lineOfSightEnemies = new List<RaycastHit>();
        
        for (int i = 0; i < numHits; i++)
        {
            RaycastHit hit = _aimAssistEnemyHits[i];
            
            //If this enemy is still alive
            if (hit.transform.root.GetComponent<NPC>().isDead == false)
            {
                Vector3 rayDirection = (hit.point - cam.position).normalized;
                // The occlusion ray runs hit.distance long from the camera toward the hit point,
                // and any worldMask geometry within that length drops the enemy.
                if (Physics.Raycast(cam.position, rayDirection, hit.distance, worldMask) == false)
                {
                    lineOfSightEnemies.Add(hit);
                }
            }
        }

        return lineOfSightEnemies
            .OrderByDescending(x => Vector3.Dot(cam.forward, (x.point - cam.position).normalized))
            .ThenBy(x => Vector3.Distance(x.point, cam.position)).ToList();
    }


    private void AimAssist()
    {
        Transform cam = Player.Instance.cameraController.playerCam.transform;
        // The range is unlimited and only enemyMask layers are hit. targetNum never exceeds the
        // 10-slot buffer.
        int targetNum = Physics.SphereCastNonAlloc(Player.Instance.cameraController.CameraRay, radius, _aimAssistEnemyHits,float.PositiveInfinity, enemyMask);

        if (targetNum == 0)
            return;

        List<RaycastHit> results = GetEnemiesInLineOfSight(cam, targetNum);

        if (results.Count == 0)
            return;

        // The top-ranked hit's root NPC is the target. The aim point is its pivot raised by
        // CalcExtents, which returns lossyScale.y, e.g. a root scaled 2 in y is aimed 2 units
        // above its position.
        NPC npc = results[0].transform.root.GetComponent<NPC>();
        float extents = CalcExtents(npc.transform.lossyScale);

        Vector3 pos = npc.transform.position;
        pos.y += extents;

        // A normalized direction from the camera to that aim point is passed to AddAimAssist.
        Vector3 rayDirection = (pos - Player.Instance.cameraController.playerCam.transform.position).normalized;
        Player.Instance.cameraController.AddAimAssist(rayDirection);
    }

    private float CalcExtents(Vector3 scale)
    {
        return scale.y;
    }
}
