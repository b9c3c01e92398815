/*
 * Per-item presentation values held on an item prefab; InventoryManager.updateBankVault shows a
 * vault slot only when the loaded "items/<id>" prefab carries this component.
 */
using UnityEngine;

public class InventoryItemStats : MonoBehaviour
{

	[Space]
	[Tooltip("offset for inventory rendering on x axis")]
	public float inventoryOffsetX;
	[Tooltip("offset for inventory rendering on y axis")]
	public float inventoryOffsetY;
	[Tooltip("inventory zoom, positive will decrease size")]
	public float inventoryZoom;
	[Tooltip("inventory rotation x")]
	public float inventoryRotationX;
	[Tooltip("inventory rotation y")]
	public float inventoryRotationY;
	[Tooltip("inventory rotation z")]
	public float inventoryRotationZ;
	[Tooltip("inventory scale, positive will increase size - 1.0 default")]
	public float inventoryScale = 1;

}
