/*
 * Popup for putting an inventory item up for sale. WeaponExchangeController opens it and calls
 * SetListingData. The plus and minus buttons pick an amount between 1 and the inventory count. The
 * list button parses the typed price and sends a "/sell" chat command with item, amount and price.
 * Cancel and list both clear the fields and hide the popup.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ListItemPopup : MonoBehaviour
{
    [SerializeField] private WeaponExchangeController exchangeController;
    [SerializeField] private Image itemToListImage;
    [SerializeField] private TMP_Text itemToListName;
    [SerializeField] private TMP_Text itemAmountText;
    [SerializeField] private Button cancelListingButton;
    [SerializeField] private Button listItemButton;
    [SerializeField] private Button minusAmountButton;
    [SerializeField] private Button addAmountButton;
    [SerializeField] private TMP_InputField costInput;
    [SerializeField] private Image background;

    private int itemID;
    private int itemCost;
    private int itemAmount;

    private void OnEnable()
    {
        transform.localScale = Vector3.zero;
        // Each time the popup is shown, it grows from zero to full size over 0.15 seconds.
        transform.DOScale(Vector3.one,.15f);
    }

    private void Awake()
    {
        cancelListingButton.onClick.AddListener(HandleCancelListing);
        listItemButton.onClick.AddListener(HandleListItem);
        minusAmountButton.onClick.AddListener(HandleSubtractAmount);
        addAmountButton.onClick.AddListener(HandleAddAmount);
    }

    public void SetListingData(int itemID,string level,string name)
    {
        itemToListImage.sprite = UIManager.Instance.RenderItem(itemID);
        itemToListName.text = level + " " + name;
        this.itemID = itemID;
        // The amount starts at the whole stack held in the inventory.
        itemAmount = InventoryManager.Instance.GetItemCount(itemID);
        itemAmountText.SetText(itemAmount.ToString());
    }

    private void HandleCancelListing()
    {
        ClearData();
        gameObject.SetActive(false);
        // Only cancelling also hides the controller's sell button; listing leaves it as it is.
        exchangeController.GetSellButton().gameObject.SetActive(false);
    }

    private void HandleListItem()
    {
        // int.Parse throws if the field holds text that is not a whole number; Update only ensures
        // the field is not empty.
        itemCost = int.Parse(costInput.text);
        PacketManager.sendChatMessage("/sell " + itemID.ToString() + " " + itemAmount.ToString() + " " + itemCost.ToString());
        ClearData();
        gameObject.SetActive(false);
    }

    void Update()
    {
        // The list button stays hidden while no price is typed.
        listItemButton.gameObject.SetActive(!string.IsNullOrEmpty(costInput.text));
    }

    private void HandleAddAmount()
    {
        int maxAmount = InventoryManager.Instance.GetItemCount(itemID);
        itemAmount++;
        // Counts past the stack are held at the top: with 5 held, pressing plus at 5 stays at 5.
        itemAmount = Mathf.Clamp(itemAmount, 1, maxAmount);
        itemAmountText.SetText(itemAmount.ToString());
    }

    private void HandleSubtractAmount()
    {
        var inventoryManager = InventoryManager.Instance;
        itemAmount--;
        // Going below 1 wraps to the full stack: with 5 held, pressing minus at 1 gives 5.
        if(itemAmount < 1)
        {
            itemAmount = inventoryManager.GetItemCount(itemID);    
        }
        itemAmount = Mathf.Clamp(itemAmount, 1, inventoryManager.GetItemCount(itemID));
        itemAmountText.SetText(itemAmount.ToString());
    }

    private void ClearData()
    {
        costInput.text = "";
        itemToListImage.sprite = null;
        itemToListName.text = "";
        itemAmountText.text = "0";
        itemAmount = 1;
        itemID = -1;
        itemCost = 0;
        background.gameObject.SetActive(false);
    }
}
