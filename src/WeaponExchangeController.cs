/*
 * Runs the weapon exchange screen. UpdateBuyItems and UpdateSellItems rebuild the two lists as
 * ExchangeElement rows from parallel arrays. Those rows call back into BuyListing or
 * SetDelistItemData, while SetSellButtonText stores the item to sell. Selling opens ListItemPopup
 * with the stored item, and delisting sends a "/delist" chat command. Search and exit send their
 * own commands through PacketManager. While the screen is active, the inventory's own menus are
 * hidden and its background is made opaque; disabling the screen restores them.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class WeaponExchangeController : MonoBehaviour
{
    [NaughtyAttributes.BoxGroup("Inventory Assignments")][SerializeField] private Transform inventoryPlayerRender;
    [NaughtyAttributes.BoxGroup("Inventory Assignments")][SerializeField] private Transform inventoryEquiptmentBar;
    [NaughtyAttributes.BoxGroup("Inventory Assignments")][SerializeField] private Transform inventoryBanner;
    [NaughtyAttributes.BoxGroup("Inventory Assignments")][SerializeField] private Transform inventoryText;
    [NaughtyAttributes.BoxGroup("Inventory Assignments")][SerializeField] private Transform inventoryKeyCodes;
    [NaughtyAttributes.BoxGroup("Inventory Assignments")][SerializeField] private Transform inventoryInspectionText;
    [NaughtyAttributes.BoxGroup("Inventory Assignments")][SerializeField] private Image inventoryBackground;
    /// <summary>
    /// Background alpha that is restored when the inventory menus are shown again.
    /// </summary>
    private const float cachedInventoryBackgroundAlpha = 0.9568627f;


    [SerializeField] private Transform centerSelectedContainer;
    [NaughtyAttributes.BoxGroup("Search Functionality")][SerializeField] private TMP_InputField searchInput;
    [NaughtyAttributes.BoxGroup("Search Functionality")][SerializeField] private Button searchBuyListButton;
    [NaughtyAttributes.BoxGroup("Sell List Parents")][SerializeField] private Transform buyListParent;
    [NaughtyAttributes.BoxGroup("Sell List Parents")][SerializeField] private Transform sellListParent;
    [NaughtyAttributes.BoxGroup("Buttons")][SerializeField] private Button deListItemButton;
    [NaughtyAttributes.BoxGroup("Buttons")][SerializeField] private Button sellItemButton;
    [NaughtyAttributes.BoxGroup("Buttons")][SerializeField] private Button exitExchangeButton;
    [NaughtyAttributes.BoxGroup("Exchange Element Prefab")][SerializeField] private ExchangeElement exchangeElementPrefab;
    [NaughtyAttributes.BoxGroup("List Item")][SerializeField] private Image listItemBackground;
    [NaughtyAttributes.BoxGroup("List Item")][SerializeField] private ListItemPopup listItemPopup;
    [NaughtyAttributes.BoxGroup("Buy Listing")] public BuyListing BuyListing;

    /// <summary>
    /// Item picked for selling, stored by SetSellButtonText and read when the sell button opens the
    /// popup.
    /// </summary>
    private int listingItemID;
    private string listingItemLevel;
    private string listingItemName;

    private void OnEnable()
    {
        listItemBackground.gameObject.SetActive(false);
        listItemPopup.gameObject.SetActive(false);
        sellItemButton.gameObject.SetActive(false);
        centerSelectedContainer.gameObject.SetActive(false);
        deListItemButton.gameObject.SetActive(false);
    }

    private void Awake()
    {
        exitExchangeButton.onClick.AddListener(HandleExitExchange);
        sellItemButton.onClick.AddListener(HandleListItem);
        deListItemButton.onClick.AddListener(HandleDelistItem);
        searchBuyListButton.onClick.AddListener(HandleSearchBuyList);
    }

    private void Update()
    {
        // This check runs every frame, so the inventory menus are hidden again whenever something
        // turns the banner back on while the exchange is open.
        if (inventoryBanner.gameObject.activeInHierarchy)
        {
            ToggleInventoryMenus(isOn:false);
        }
    }

    public Transform GetSellButton()
    {
        return sellItemButton.transform;
    }

    public GameObject GetCenterContainer()
    {
        return centerSelectedContainer.gameObject;
    }

    public void SetSellButtonText(string itemLevel, string itemName, int itemID)
    {
        sellItemButton.gameObject.SetActive(true);
        // An empty level is left out: level "" with name "Rifle" gives "Click To Sell Rifle", and
        // level "3" gives "Click To Sell 3 Rifle".
        sellItemButton.GetComponentInChildren<TMP_Text>().SetText("Click To Sell" + (string.IsNullOrEmpty(itemLevel) ? string.Empty : (" " + itemLevel)) + " " + itemName);
        SetSellButtonData(itemLevel, itemName, itemID);

    }

    private void SetSellButtonData(string itemLevel, string itemName, int itemID)
    {
        listingItemLevel = itemLevel;
        listingItemName = itemName;
        listingItemID = itemID;
    }

    private void HandleListItem()
    {
        listItemPopup.gameObject.SetActive(true);
        listItemBackground.gameObject.SetActive(true);
        // The popup gets the last item given to SetSellButtonText. These fields are never cleared,
        // so the popup reopens with the same item.
        listItemPopup.SetListingData(listingItemID,listingItemLevel,listingItemName);
    }

    private void HandleDelistItem()
    {
        sellItemButton.gameObject.SetActive(false);
        centerSelectedContainer.gameObject.SetActive(false);
        // -1 means nothing is picked; ResetDelistVariables sets it after sending, so a second
        // click sends nothing.
        if (delistItemID != -1)
        {
            PacketManager.sendChatMessage(string.Format("/delist {0} {1} {2}", delistItemID, delistItemAmount, delistItemCost));
            ResetDelistVariables();
            deListItemButton.gameObject.SetActive(false);
        }
    }

    public void SetDelistItemData(int delistItemID, int delistItemAmount, int delistItemCost, string itemName)
    {
        deListItemButton.gameObject.SetActive(true);
        this.delistItemID = delistItemID;
        this.delistItemAmount = delistItemAmount;
        this.delistItemCost = delistItemCost;
        deListItemButton.GetComponentInChildren<TMP_Text>().SetText("De-List " + itemName);
        // Picking a sell row hides the buy panel that a buy row shows.
        centerSelectedContainer.gameObject.SetActive(false);
    }

    public void UpdateBuyItems(int[] ids, int[] amounts, int[] prices, string[] sellernames)
    {
        // Destroy takes effect at the end of the frame, so the old rows stay in the hierarchy
        // alongside the new ones until then.
        foreach (Transform child in buyListParent)
        {
            Destroy(child.gameObject);
        }
        // The arrays are parallel and indexed by the length of ids; any shorter array throws
        // IndexOutOfRangeException.
        int length = ids.Length;
        ItemDef itemDef = ItemDef.GetInstance();
        for (int i = 0; i < length; i++)
        {
            var element = Instantiate(exchangeElementPrefab, buyListParent);
            var id = ids[i];
            var amount = amounts[i];
            var level = itemDef.getItemLevel(ids[i]);
            var name = itemDef.getItemName(ids[i]);
            var price = prices[i];
            var sellername = sellernames[i];
            element.SetData(ExchangeElementType.BUY, id, level, name, price, amount, sellername);

        }
    }
    public void UpdateSellItems(int[] ids, int[] amounts, int[] prices)
    {
        foreach (Transform child in sellListParent)
        {
            Destroy(child.gameObject);
        }
        int length = ids.Length;
        ItemDef itemDef = ItemDef.GetInstance();
        for (int i = 0; i < length; i++)
        {
            var element = Instantiate(exchangeElementPrefab, sellListParent);
            var id = ids[i];
            var amount = amounts[i];
            var level = itemDef.getItemLevel(ids[i]);
            var name = itemDef.getItemName(ids[i]);
            var price = prices[i];
            // Sell rows are the player's own listings and carry no seller name.
            element.SetData(ExchangeElementType.SELL, id, level, name, price, amount, "");

        }
    }

    private void HandleSearchBuyList()
    {
        string text = searchInput.text;
        // Only outer whitespace is trimmed, so an empty box sends "/search " with nothing after
        // it.
        PacketManager.sendChatMessage("/search " + text.Trim());
    }

    private void ToggleInventoryMenus(bool isOn)
    {
        inventoryEquiptmentBar.gameObject.SetActive(isOn);
        inventoryPlayerRender.gameObject.SetActive(isOn);
        inventoryBanner.gameObject.SetActive(isOn);
        inventoryText.gameObject.SetActive(isOn);
        inventoryInspectionText.gameObject.SetActive(isOn);
        inventoryKeyCodes.gameObject.SetActive(isOn);
        var imageColour = inventoryBackground.color;
        // Hidden menus give an opaque background, and shown menus get the stored alpha back.
        imageColour.a = isOn ? cachedInventoryBackgroundAlpha : 1;
        inventoryBackground.color = imageColour;
    }

    private void HandleExitExchange()
    {
        PacketManager.sendChatMessage("/closeExchange");
        searchInput.text = "";
        UIManager.Instance.Inventory.SetActive(false);
        // Disabling fires OnDisable, which restores the inventory menus and hides the stats panel.
        gameObject.SetActive(false);
        Player.Instance.UpdatePlayerOnMenuClose();
        UIManager.Instance.WeaponStatsManager.GetCanvasGroup().alpha = 0;
    }

    /// <summary>
    /// Delist data picked from a SELL row; -1 in all three fields means none.
    /// </summary>
    private int delistItemID = -1;
    private int delistItemAmount = -1;
    private int delistItemCost = -1;

    private void ResetDelistVariables()
    {
        delistItemID = -1;
        delistItemAmount = -1;
        delistItemCost = -1;
    }

    private void OnDisable()
    {
        ToggleInventoryMenus(true);
        UIManager.Instance.WeaponStatsManager?.HideCall();
    }
}
