using System.Collections.Generic;
using NaughtyAttributes;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Initializes a panel that displays the users owned items that are forgable.
/// This displayed object is what the cursor is pointed at or selected on gamepad.
/// </summary>
public class ForgeController : MonoBehaviour
{
    [SerializeField]
    private ForgableItem forgableItemPrefab;
    
    [SerializeField]
    private Transform forgableItemParent;

    [SerializeField] private Image forgableBigItem;
    [SerializeField] private Button forgeButton;

    [BoxGroup("Weapon Stats Manager")] public WeaponStatsManager StatsManager;

    [BoxGroup("Inventory Assignments"), SerializeField]
    private Transform inventoryPlayerRender;
    
    [BoxGroup("Inventory Assignments"), SerializeField]
    private Transform inventoryEquiptmentBar;
    
    [BoxGroup("Inventory Assignments"), SerializeField]
    private Transform inventoryBanner;

    [BoxGroup("Inventory Assignments"), SerializeField]
    private Transform inventoryText;
    
    [BoxGroup("Inventory Assignments"), SerializeField]
    private Transform inventoryKeyCodes;
    
    [BoxGroup("Inventory Assignments"), SerializeField]
    private Transform inventoryInspectionText;
    
    [BoxGroup("Inventory Assignments"), SerializeField]
    private Image inventoryBackground;
    
    /// <summary>
    /// When closing the forge, we re-enable previous aspects within the menu
    /// Since we disabled items, we need to re-enable but cache the visibility of things like `inventoryBackground`
    /// so that we can restore the previous values before we disabled it.
    /// </summary>
    private const float cachedInventoryBackgroundAlpha = 0.95686274509803921568627450980392f;
    
    
    /// <summary>
    /// Storage for items that are capable of being forged.
    /// </summary>
    private List<int> forgableItemIDs = new List<int>();

    [System.NonSerialized]
    public int CurrentItemIDInForge = -1;

    [BoxGroup("Buttons"), SerializeField] private Button exitButton;
    
    public void Awake()
    {
        // The array is static, so counts carried over from an earlier scene are reset here.
        for (int i = 0; i < oreCounts.Length; i++)
        {
            oreCounts[i] = 0;
        }
    }
    private void OnEnable()
    {
        // Hides the stats panel and the big preview, so nothing from the previous session shows
        // until an item is picked.
        StatsManager.GetCanvasGroup().alpha = 0;
        forgableBigItem.enabled = false;
        forgeButton.gameObject.SetActive(false);
        GenerateForgableItems();

        // Seven counters, matching the length of oreCounts. Labels that are missing are skipped.
        for (int i = 0; i < 7; i++)
        {
            GameObject go = GameObject.Find("ore_count_" + i);
            TextMeshProUGUI text;
            if (go != null && go.TryGetComponent<TextMeshProUGUI>(out text))
            {
                text.text = oreCounts[i].ToString();
            }
        }
    }

    private void Start()
    {
        exitButton.onClick.AddListener(OnExitPressed);
        forgeButton.onClick.AddListener(Forge);
    }

    /// <summary>
    /// When the forge button is selected, it always checks the item being forged,
    /// assimilates it, and then regenerates the available forgable items.
    /// </summary>
    void Forge()
    {
        // The forge request goes to the server as a chat command. The list is rebuilt right away
        // from the local inventory, which may not have been updated yet.
        PacketManager.sendChatMessage("/forge " + CurrentItemIDInForge);
        forgeButton.gameObject.SetActive(false);
        forgableBigItem.enabled = false;
        GenerateForgableItems();
    }

    public Button GetForgeButton()
    {
        return forgeButton;
    }

    public Image GetBigPicture()
    {
        return forgableBigItem;
    }
    
    public void GenerateForgableItems()
    {
        if (InventoryManager.Instance == null)
            return;
        
        // Clears first so repeated calls do not stack duplicate buttons or IDs.
        ResetForgableItems();

        InventoryManager inventoryManager = InventoryManager.Instance;
        Debug.Log("Total items are :" + ItemDef.GetInstance().GetTotalItems());
        for (int i = 0; i < ItemDef.GetInstance().GetTotalItems(); i++)
        {
            //If the item has 4 or more items, it can be forge assimilated
            if (inventoryManager.GetForgableItemCount(i) >= 4)
            {
                forgableItemIDs.Add(i);
            }
        }

        foreach (int forgableItemID in forgableItemIDs)
        {
            ForgableItem forgableItem = Instantiate(forgableItemPrefab, forgableItemParent);
            forgableItem.SetSprite(forgableItemID);
        }
    }

    private void ResetForgableItems()
    {
        
        for (int i = 0; i < forgableItemParent.childCount; i++)
        {
            // Destroy is deferred to the end of the frame, so indexing by childCount stays stable
            // during this loop.
            Destroy(forgableItemParent.GetChild(i).gameObject);
        }
        forgableItemIDs.Clear();
    }

    
    void Update()
    {
        // If another caller turns the inventory panels back on while the forge is open, they are
        // hidden again every frame.
        if (inventoryBanner.gameObject.activeInHierarchy)
        {
            ToggleInventoryMenus(false);
        }
    }

    /// <summary>
    /// When opening the forge, we disable the following UI aspects.
    /// However, when we're done, we need to restore them. They're active at this time due to the EnableAllPanelsCaller
    /// triggering during this period.
    /// </summary>
    private void ToggleInventoryMenus(bool isOn)
    {
        inventoryEquiptmentBar.gameObject.SetActive(isOn);
        inventoryPlayerRender.gameObject.SetActive(isOn);
        inventoryBanner.gameObject.SetActive(isOn);
        inventoryText.gameObject.SetActive(isOn);
        inventoryInspectionText.gameObject.SetActive(isOn);
        inventoryKeyCodes.gameObject.SetActive(isOn);
        
        Color color = inventoryBackground.color;
        // Opaque while the forge is open; otherwise it returns to the stored inventory alpha.
        color.a = isOn ? cachedInventoryBackgroundAlpha : 1;
        inventoryBackground.color = color;
    }

    public static int siegePassTier = 0;

    /// <summary>
    /// [0] = Forest Ore
    /// [1] = Mountain Ore
    /// [2] = Horde Ore
    /// [3] = Snow Crystal
    /// [4] = Dune Crystal
    /// [5] = Swamp Crystal
    /// [6] = Spooky Crystal
    /// </summary>
    public static int[] oreCounts = new int[7];
    
    private void OnExitPressed()
    {
        PacketManager.sendChatMessage("/closeForge");
        // Deactivating triggers OnDisable, which restores the inventory panels.
        gameObject.SetActive(false);
        Player.Instance.UpdatePlayerOnMenuClose();
        StatsManager.GetCanvasGroup().alpha = 0;
    }

    private void OnDisable()
    {
        ToggleInventoryMenus(true);
        // The inventory is briefly switched on so that hiding the stats runs on an active
        // hierarchy, then it is switched off again.
        UIManager.Instance.Inventory?.SetActive(true);
        UIManager.Instance.WeaponStatsManager?.HideCall();
        UIManager.Instance.Inventory?.SetActive(false);
    }
}
