/*
 * Handles pointer and gamepad interaction for one inventory slot image. The slot index comes from
 * the GameObject's name and indexes InventoryManager's shared arrays, where -1 marks an empty
 * slot. Hovering or selecting shows the item text and, when the forge, inventory or exchange panel
 * is open, fills the weapon stats panel; leaving clears it. Dragging moves the image by pointer
 * deltas, and release decides by distance moved whether to drop the item, move it to another slot,
 * or treat it as a click, sending the matching PacketManager request before snapping the image
 * back.
 */
using DG.Tweening;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;

public class InventoryItemEvents : Selectable, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, IDragHandler, IBeginDragHandler
{
    /// <summary>
    /// Index into InventoryManager.inventoryItems and itemDescriptions, parsed in Start from the
    /// name suffix.
    /// </summary>
    private int slotId;
    /// <summary>
    /// World position captured in Start; OnClickUp measures drag distance from it and always snaps
    /// the image back to it.
    /// </summary>
    private Vector3 originalPosition;
    private Image thisImage;
    [SerializeField] private Image backgroundImage;
    private TextMeshProUGUI inspectText;
    private GameObject bankVault;

    private WeaponStatsManager statsManager;

    protected override void Awake()
    {
        base.Awake();
        // The isPlaying guard keeps the scene lookup from running when Awake is called outside
        // play mode.
        if (Application.isPlaying) inspectText = GameObject.Find("Inventory_inspect").GetComponent<TextMeshProUGUI>();
        enabled = true;
    }

    /// <summary>
    /// These panel checks use activeSelf, while BankOpen uses activeInHierarchy and so is also
    /// false when a parent of the bank canvas is inactive.
    /// </summary>
    private bool ForgeOpen()
    {
        return UIManager.Instance.ForgeController.gameObject.activeSelf;
    }

    private bool ExchangeOpen()
    {
        return UIManager.Instance.WeaponExchangeController.gameObject.activeSelf;
    }

    private bool InventoryOpen()
    {
        return UIManager.Instance.Inventory.gameObject.activeSelf;
    }

    private bool BankOpen()
    {
        return UIManager.Instance.BankVaultCanvas.activeInHierarchy;
    }

    protected override void Start()
    {
        base.Start();
        originalPosition = this.gameObject.transform.position;
        // Substring(15) keeps everything after the first 15 characters, so "inventory_item_7"
        // gives slot 7; a name of any other shape makes int.Parse throw.
        slotId = int.Parse(this.gameObject.name.Substring(15));
        thisImage = GetComponent<Image>();

        statsManager = UIManager.Instance.WeaponStatsManager;
        bankVault = UIManager.Instance.BankVaultCanvas;
    }

    public override void OnSelect(BaseEventData eventData)
    {
        base.OnSelect(eventData);
        // On a gamepad, focus stands in for hover, so selecting a slot runs the same EnterSlot as
        // pointer enter.
        if (Player.Instance.GetInputHandler().UsingGamePad)
            EnterSlot();
    }

    public override void OnDeselect(BaseEventData eventData)
    {
        base.OnDeselect(eventData);
        if (Player.Instance.GetInputHandler().UsingGamePad)
            OnExit();
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        base.OnPointerEnter(eventData);
        EnterSlot();
    }

    /// <summary>
    /// Shows hover info for the slot: the inspect text reads "LEVEL NAME: DESCRIPTION", the image
    /// grows to 1.15x over 0.1s, and when a weapon panel is open the stats manager gets the weapon
    /// id and which panel is open.
    /// </summary>
    public void EnterSlot()
    {
        int weaponId = InventoryManager.Instance.inventoryItems[slotId];
        string itemName = ItemDef.GetInstance().getItemName(weaponId);
        string itemLevel = ItemDef.GetInstance().getItemLevel(weaponId);
        string itemDescription = InventoryManager.Instance.itemDescriptions[slotId];
        // An empty item name counts as no item; the stats panel is hidden at once through its
        // alpha, and only while one of the three panels is open.
        if (itemName == "")
        {
            if (!ForgeOpen() && !InventoryOpen() && !ExchangeOpen())
                return;

            statsManager.GetCanvasGroup().alpha = 0;
            return;
        }

        inspectText.SetText(itemLevel.ToUpper() + " " + itemName.ToUpper() + ": " + itemDescription.ToUpper());
        // SetUpdate(true) runs the tween on unscaled time, so it still plays while time is scaled
        // down or paused.
        transform.DOScale(Vector3.one * 1.15f, 0.1f).SetEase(Ease.InSine).SetUpdate(true);

        if (!ForgeOpen() && !InventoryOpen() && !ExchangeOpen())
        {
            return;
        }
        int weaponIdCopy = InventoryManager.Instance.inventoryItems[slotId];

        statsManager.SetWeaponStatData(GetOpenSettingType(), weaponIdCopy);
    }

    /// <summary>
    /// Priority is forge, then inventory, then exchange; Base is returned only when none of the
    /// three is open.
    /// </summary>
    private OpenWeaponStatType GetOpenSettingType()
    {

        if (ForgeOpen())
            return OpenWeaponStatType.Forge;

        if (InventoryOpen())
            return OpenWeaponStatType.Inventory;

        if (ExchangeOpen())
            return OpenWeaponStatType.Exchange;

        return OpenWeaponStatType.Base;
        
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        base.OnPointerExit(eventData);
        OnExit();
    }

    /// <summary>
    /// Undoes EnterSlot: clears the inspect text and selection, fades the stats panel out over
    /// 0.15s and scales the image back to 1.
    /// </summary>
    public void OnExit()
    {
        inspectText.text = "";
        // Skips a redundant selection change when nothing is selected.
        if (EventSystem.current.currentSelectedGameObject != null)
            EventSystem.current.SetSelectedGameObject(null);

        statsManager.GetCanvasGroup().DOFade(0f, 0.15f);
        transform.DOScale(Vector3.one, 0.1f).SetEase(Ease.OutSine).SetUpdate(true);
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
        base.OnPointerDown(eventData);
        OnClick();

    }

    public void OnClick()
    {
        int t_id = InventoryManager.Instance.inventoryItems[slotId];
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        base.OnPointerUp(eventData);
        OnClickUp(Input.mousePosition);
    }

    public void OnClickUp(Vector3 mousePosition)
    {
        
        // Empty slot: there is nothing to drop, move or click, and OnDrag never moved the image,
        // so no reset is needed.
        if (InventoryManager.Instance.inventoryItems[slotId] == -1)
        {
            return;
        }

        // set color back to normal
        thisImage.color = Color.white;

        // check if we are actually dragging by seeing if the object has moved
        if (Vector3.Distance(transform.position, originalPosition) > 3f)
        {


            // <-- BEGIN RAY CHECK // fired when releasing drag - check where we are dropping
            List<RaycastResult> l_hitObjects = new List<RaycastResult>();
            // first get gameobject
            var m_EventDataCurrentPosition = new PointerEventData(EventSystem.current);
            // Raycasts the canvas graphics under the release point with this canvas's
            // GraphicRaycaster to find where the item was dropped.
            m_EventDataCurrentPosition.position = mousePosition;
            GraphicRaycaster m_Raycaster = GetComponentInParent<GraphicRaycaster>();
            m_Raycaster.Raycast(m_EventDataCurrentPosition, l_hitObjects);

            // if we are not hovering ANYTHING, allow for item dropping
            if (!bankVault.activeInHierarchy && !ForgeOpen() && !ExchangeOpen() && l_hitObjects.Count <= 1)
            {

                // drop item
                if (InventoryManager.Instance.inventoryItems[slotId] != -1)
                {
                    // Reached when at most one graphic lies under the pointer and the bank, forge
                    // and exchange are all closed; the server is asked to drop this slot's item.
                    PacketManager.sendDropItem(InventoryManager.Instance.inventoryItems[slotId], slotId);
                }

            }
            else
            {
                foreach (RaycastResult l_result in l_hitObjects)
                {
                    // A hit whose name contains "slot" is a target; Substring(4) drops the first
                    // four characters, so a name such as "slot7" yields 7, and other shapes make
                    // int.Parse throw.
                    if (l_result.gameObject.name.Contains("slot"))
                    {
                        // we are hitting a quick slot or inventory slot
                        // get id and send packet to server to update
                        int l_newSlotId = int.Parse(l_result.gameObject.name.Substring(4));
                        // Releasing over the slot the item came from sends no move.
                        if (l_newSlotId != slotId)
                        {
                            PacketManager.sendMoveItem(slotId, l_newSlotId, 0);
                        }
                    }
                }
            }

            // <-- END RAY CHECK

        }
        else
        {
            // Movement of 3 units or less is a click: Shift drops the item when no bank, forge or
            // exchange is open, an open exchange gets the item for its sell button, and otherwise
            // a click is sent unless the forge is open.
            if(!BankOpen() && !ForgeOpen() && !ExchangeOpen() && Input.GetKey(KeyCode.LeftShift))
            {
                PacketManager.sendDropItem(InventoryManager.Instance.inventoryItems[slotId], slotId);
            }
            else if(ExchangeOpen())
            {
                int id = InventoryManager.Instance.inventoryItems[slotId];
                string name = ItemDef.GetInstance().getItemName(id);
                string level = ItemDef.GetInstance().getItemLevel(id);
                UIManager.Instance.WeaponExchangeController.SetSellButtonText(level, name,id);
            }
            else if (!ForgeOpen() && !ExchangeOpen())
            {
                // didn't move, wasn't drag - just click
                PacketManager.sendClickItem(InventoryManager.Instance.inventoryItems[slotId], slotId);
            }
        }
        // reset position of image (no matter if we moved or not)
        this.gameObject.transform.position = originalPosition;
    }

    /// <summary>
    /// For events that can be confirmed by the gamepad holder
    /// </summary>
    public void GamepadDropEvent()
    {
        // Applies the drag-release drop rule without a raycast; empty slots and an open bank,
        // forge or exchange block it.
        if (!bankVault.activeInHierarchy && !ForgeOpen() && !ExchangeOpen() && InventoryManager.Instance.inventoryItems[slotId] != -1)
        {
            // drop item
            PacketManager.sendDropItem(InventoryManager.Instance.inventoryItems[slotId], slotId);
            return;
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        // Blocked slots never leave originalPosition, so their release is always handled as a
        // click.
        if (InventoryManager.Instance.inventoryItems[slotId] == -1 || ForgeOpen() || ExchangeOpen() || bankVault.activeInHierarchy)
        {
            return;
        }

        // Adds the per-event pointer delta to the image's position; OnClickUp compares the
        // accumulated offset with 3 to tell a drag from a click.
        this.gameObject.transform.position += new Vector3(eventData.delta.x, eventData.delta.y, 0);
    }

    public void OnClickDrag()
    {
    }
}
