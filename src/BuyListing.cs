/*
 * Shows the purchase panel for one buy listing and sends the buy command. ExchangeElement passes a
 * listing's data to SetData, and the slider then picks how many units to buy. HandleBuy sends a
 * "/buy" chat command built from the stored seller, item, amount and unit cost. After sending, the
 * button disables itself until the next SetData enables it again.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BuyListing : MonoBehaviour
{
    [SerializeField] private TMP_Text itemLevelText;
    [SerializeField] private TMP_Text itemNameText;
    [SerializeField] private TMP_Text costText;
    [SerializeField] private Image itemImage;
    [SerializeField] private TMP_Text itemAmountText;
    [SerializeField] private TMP_Text soldByText;
    [SerializeField] private Button buyButton;
    private TMP_Text buyButtonText;

    [SerializeField] private Slider buyListingAmountSlider;
    [SerializeField] private TMP_Text buyListingAmountText;

    private int itemID;
    private int itemCost;
    private int itemAmount;
    private string sellerName;
    private int totalPurchaseCost;
    private int totalPurchaseAmount = 1;

    private void Awake()
    {
        totalPurchaseAmount = 1;
        buyListingAmountSlider.minValue = 1;
        buyListingAmountSlider.value = 1;
        buyButton.onClick.AddListener(HandleBuy);
        buyListingAmountSlider.onValueChanged.AddListener(HandleAmountSlider);
        // The button's first child must hold the TMP_Text. It is fetched before the call below
        // because HandleAmountSlider writes into it.
        buyButtonText = buyButton.transform.GetChild(0).GetComponent<TMP_Text>();
        HandleAmountSlider(1);
    }

    public void SetData(int itemID, string itemLevel, string itemName, int itemCost, int itemAmount, string soldByName = "")
    {
        itemLevelText.text = itemLevel;
        itemNameText.text = itemName;
        costText.text = itemCost.ToString();
        itemAmountText.text = "x" + itemAmount;

        soldByText.text = "Sold By: " + soldByName;
        itemImage.sprite = UIManager.Instance.RenderItem(itemID);
        this.itemID = itemID;
        this.itemCost = itemCost;
        this.itemAmount = itemAmount;
        sellerName = soldByName;

        // The slider tops out at 24 even when more are listed: a listing of 30 allows 1 to 24, and
        // a listing of 5 allows 1 to 5.
        buyListingAmountSlider.maxValue = itemAmount > 24 ? 24 : itemAmount;
        buyButton.interactable = true;
        UIManager.Instance.WeaponExchangeController.GetCenterContainer().SetActive(true);
    }

    private void HandleAmountSlider(float value)
    {
        ItemDef itemDef = ItemDef.GetInstance();
        string itemlevel = itemDef.getItemLevel(itemID);
        string itemname = itemDef.getItemName(itemID);

        buyListingAmountText.SetText(string.Format("Amount To Buy: {0}", value));
        // The shown total is unit cost times amount, for example 12 Priralix at 3 units shows 36.
        buyButtonText.SetText(string.Format(" Buy {0} of {1} {2} for {3} Priralix", value, itemlevel, itemname, itemCost * value));

        totalPurchaseCost = itemCost;
        // The float slider value is truncated to the whole amount that HandleBuy sends.
        totalPurchaseAmount = (int)value;
    }

    private void HandleBuy()
    {
        PacketManager.sendChatMessage(string.Format("/buy {0} {1} {2} {3}", sellerName, itemID, totalPurchaseAmount, itemCost));
        // The button stays disabled until SetData runs again, so one click sends one command.
        buyButton.interactable = false;
        buyButtonText.SetText("Please Confirm Purchase On Your PriralixGO Wallet.");
    }
}
