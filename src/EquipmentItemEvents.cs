/*
 * Makes an equipment slot selectable. On hover it grows to 1.15 times its size over 0.1 seconds,
 * and on exit or deselect it shrinks back. Both tweens ignore Time.timeScale, so they still run
 * while the game is paused. For a slot that holds an item, pointer down darkens it. Pointer up
 * restores the colour, asks the server to unequip the item if the slot sits within 3 units of its
 * start, and puts it back at its start position.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;

using UnityEngine.UI;
using TMPro;

public class EquipmentItemEvents : Selectable, IPointerDownHandler, IPointerUpHandler, IDragHandler, IPointerExitHandler
{
    private int slotId;
    private Vector3 originalPosition;

	protected override void Start()
	{
		base.Start();
        originalPosition = gameObject.transform.position;
        // The slot number is read from the GameObject's name, from character 15 onward. The name
        // must be longer than 15 characters, and the rest must parse as an integer, or Start
        // throws.
        slotId = int.Parse(gameObject.name.Substring(15));
    }

	public override void OnSelect(BaseEventData eventData)
	{
		base.OnSelect(eventData);
	}

	public override void OnDeselect(BaseEventData eventData)
	{
		base.OnDeselect(eventData);
		OnExit();
	}

	public override void OnPointerEnter(PointerEventData eventData)
	{

		base.OnPointerEnter(eventData);

		transform.DOScale(Vector3.one * 1.15f, 0.1f).SetEase(Ease.InSine).SetUpdate(true);
	}

	public override void OnPointerExit(PointerEventData eventData)
	{
		base.OnPointerExit(eventData);
		OnExit();
	}

	private void OnExit()
    {
        // Clearing the selection means a pointer exit also ends the selected state.
        if (EventSystem.current.currentSelectedGameObject != null)
        {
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

        // A value of -1 marks an empty slot, so an empty slot gives no press feedback.
        if (InventoryManager.Instance.equipmentItems[slotId] == -1)
            return;

        gameObject.GetComponent<Image>().color = new Color(.8f, .8f, .8f);

    }

	public override void OnPointerUp(PointerEventData eventData)
	{
		base.OnPointerUp(eventData);

		OnClickUp();
	}

	public void OnClickUp()
    {
        if (InventoryManager.Instance.equipmentItems[slotId] == -1)
            return;

        gameObject.GetComponent<Image>().color = Color.white;

        // An unequip is sent only when the release comes within 3 units of the recorded start
        // position.
        if(!(Vector3.Distance(transform.position, originalPosition) > 3f))
        {
            if(InventoryManager.Instance.equipmentItems[slotId] != -1)
                PacketManager.sendUnequipItem(slotId);
        }

        gameObject.transform.position = originalPosition;

    }

    public void OnDrag(PointerEventData eventData)
    {

    }

}
