/*
 * Handles pointer and gamepad input for one bank vault slot, whose index comes from its GameObject
 * name and points into InventoryManager.Instance.bankVaultItems. Pointer enter or gamepad
 * selection shows the item's level and name in the shared inspect text and scales the slot up.
 * Exit clears that text and scales it back. Dragging moves the slot with the pointer. On release,
 * a move of more than 3 units raycasts for a target slot and sends a move packet, a smaller move
 * sends a withdraw packet, and the slot then returns to its starting position.
 */
using System.Collections.Generic;

using DG.Tweening;

using TMPro;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BankVaultItemEvents : Selectable, IPointerDownHandler, IEventSystemHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, IDragHandler, IBeginDragHandler
{
    /// <summary>
    /// Index into InventoryManager.Instance.bankVaultItems, read from the object's name in Start.
    /// </summary>
    private int slotId;
    /// <summary>
    /// World position taken in Start; release measures drag distance from it and snaps the slot
    /// back to it.
    /// </summary>
    private Vector3 originalPosition;
    private Image thisImage;
    private TextMeshProUGUI inspectText;

    protected override void Start()
    {
        base.Start();
        originalPosition = gameObject.transform.position;
        // Everything after the first 11 characters of the name must be an integer, for example a
        // twelfth-onward "7" gives slot 7; any other text makes int.Parse throw.
        slotId = int.Parse(gameObject.name.Substring(11));
        thisImage = GetComponent<Image>();
        // The inspect text is only looked up in play mode, so outside play mode inspectText stays
        // null.
        if (Application.isPlaying)
        {
            inspectText = GameObject.Find("Inventory_inspect").GetComponent<TextMeshProUGUI>();
        }
    }

    public override void OnSelect(BaseEventData eventData)
    {
        base.OnSelect(eventData);
        // With a gamepad, focus takes the place of hover, so selection and deselection run the
        // same enter and exit paths as the pointer.
        if (Player.Instance.GetInputHandler().UsingGamePad)
        {
            EnterSlot();
        }
    }

    public override void OnDeselect(BaseEventData eventData)
    {
        base.OnDeselect(eventData);
        if (Player.Instance.GetInputHandler().UsingGamePad)
        {
            OnExit();
        }
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        base.OnPointerEnter(eventData);
        EnterSlot();
    }

    public void EnterSlot()
    {
        string itemName = ItemDef.GetInstance().getItemName(InventoryManager.Instance.bankVaultItems[slotId]);
        string itemLevel = ItemDef.GetInstance().getItemLevel(InventoryManager.Instance.bankVaultItems[slotId]);
        // An empty name means there is nothing to inspect, so the text is left alone and the slot
        // does not grow.
        if (itemName == "")
        {
            return;
        }
        inspectText.SetText(itemLevel.ToUpper() + " " + itemName.ToUpper(), true);
        // SetUpdate(true) runs the DOTween tween on unscaled time, so the scale still animates
        // while Time.timeScale is 0.
        transform.DOScale(Vector3.one * 1.15f, 0.1f).SetEase(Ease.InSine).SetUpdate(true);
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        base.OnPointerExit(eventData);
        OnExit();
    }

    public void OnExit()
    {
        inspectText.text = "";
        if (EventSystem.current.currentSelectedGameObject != null)
        {
            // Pointer exit also clears the current UI selection, not only gamepad deselection.
            EventSystem.current.SetSelectedGameObject(null);
        }
        transform.DOScale(Vector3.one, 0.1f).SetEase(Ease.OutSine).SetUpdate(true);
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
        base.OnPointerDown(eventData);
        OnClick();
    }

    public void OnClick()
    {
        _ = InventoryManager.Instance.bankVaultItems[slotId];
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
        // A value of -1 marks an empty slot; release then sends nothing and does not reset the
        // slot's position.
        if (InventoryManager.Instance.bankVaultItems[slotId] == -1)
        {
            return;
        }
        thisImage.color = Color.white;
        // Moves of 3 units or less count as a click and fall through to the withdraw branch.
        if (Vector3.Distance(transform.position, originalPosition) > 3f)
        {
            List<RaycastResult> results = new List<RaycastResult>();
            PointerEventData pointerData = new PointerEventData(EventSystem.current);
            pointerData.position = mousePosition;
            // Raycasts at the mouse position through the GraphicRaycaster on the root canvas,
            // which must be present.
            transform.root.GetComponent<GraphicRaycaster>().Raycast(pointerData, results);
            // A single hit sends nothing; only two or more hits are searched for a target slot.
            if (results.Count > 1)
            {
                foreach (RaycastResult result in results)
                {
                    if (result.gameObject.name.Contains("bg_slot_"))
                    {
                        // Drops the 8-character "bg_slot_" prefix, so "bg_slot_12" gives 12; every
                        // matching hit other than this slot sends its own move packet.
                        int targetSlot = int.Parse(result.gameObject.name.Substring(8));
                        if (targetSlot != slotId)
                        {
                            PacketManager.sendMoveItem(slotId, targetSlot, 1);
                        }
                    }
                }
            }
        }
        else if (InventoryManager.Instance.bankVaultItems[slotId] != -1)
        {
            PacketManager.sendWithdrawBankOrForgeItem(slotId, 0);
        }
        // The slot always snaps back; it is not kept at the drop point.
        gameObject.transform.position = originalPosition;
    }

    public void OnDrag(PointerEventData eventData)
    {
        // Adds the pointer's frame delta straight to the position, with no conversion between
        // screen and world space.
        transform.position += new Vector3(eventData.delta.x, eventData.delta.y, 0);
    }
}
