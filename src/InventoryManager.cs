/*
 * Holds the client's copy of the inventory (24 slots), equipment (6) and bank vault (25) as
 * parallel arrays of item ids and counts, with -1 meaning empty, and mirrors them onto UI Image
 * slots found by name in Awake. The update methods overwrite the arrays from the arrays passed in,
 * render sprites through UIManager, and push them to the Images only while their panel is active;
 * showInventory and bankVaultRefresh push the cached sprites later. Inventory slots 18 to 23
 * double as the quick-access bar. A static Instance gives other components access to the arrays.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;

// handles inventory UI + WORK.

public class InventoryManager : MonoBehaviour
{
    public static InventoryManager Instance { get; private set; }
    // hook up in inspector
    public string[] point_ui_element_names = new string[4]{"harold_text", "nero_text", "horde_text", "spade_text"};
    public string[] point_ui_element_values = new string[4] {"xHarold: 0", "xNero: 0", "xHorde: 0", "NotFound" };       // use this to display the actual points on the UI elements
    // dictionaries for inventory
    Dictionary<int, Image> inventoryItemsDict = new Dictionary<int, Image>();
    Dictionary<int, Image> equipmentItemsDict = new Dictionary<int, Image>();
    Dictionary<int, Image> quickAccessItemsDict = new Dictionary<int, Image>();
    Dictionary<int, Image> bankVaultItemsDict = new Dictionary<int, Image>();
    Dictionary<int, Image> forgeItemsDict = new Dictionary<int, Image>();
    /// <summary>
    /// Slot index to item id, -1 for empty; InventoryItemEvents reads it by slot index.
    /// </summary>
    [HideInInspector] public int[] inventoryItems = new int[24];
    public int[] inventoryItemCounts = new int[24];
    public string[] itemDescriptions = new string[24];
    /// <summary>
    /// Sprites cached at update time, so showing a panel later needs no new render.
    /// </summary>
    Sprite[] inventory = new Sprite[24];
    public int[] equipmentItems = new int[6];
    public int[] equipmentItemCounts = new int[6];
    Sprite[] equipment = new Sprite[6];
    public int[] bankVaultItems = new int[25];
    public int[] bankVaultItemCounts = new int[25];
    Sprite[] bankVault = new Sprite[25];
	
	/// <summary>
	/// Sets the stored value for every entry named elementName and ignores unknown names; the
	/// on-screen text changes only at the next showInventory.
	/// </summary>
	public void updatePointUIElement(string elementName, string value){
		for(int i = 0; i < this.point_ui_element_names.Length; i++){
			if(point_ui_element_names[i].Equals(elementName)){
                UnityEngine.Debug.Log("Inside Loop,spade_text detected");
				point_ui_element_values[i] = value;
			}
		}
	}
    private void Awake()
    {
        // assign instance
        Instance = this;
        // Builds the slot dictionaries with GameObject.Find, which sees only active objects, so
        // every slot object must be active when Awake runs.
        InitializeDictionaries();
    }

    /// <summary>
    /// Pushes all-empty data (-1 ids, 0 counts) through the normal update methods so arrays,
    /// descriptions and any visible slot Images start empty.
    /// </summary>
    public void Start()
    {
        int[] newInv = new int[24];
        int[] newCounts = new int[24];
        for (int i = 0; i < 24; i++)
        {
            newInv[i] = -1;
        }
        for (int i = 0; i < 24; i++)
        {
            newCounts[i] = 0;
        }
        updateInventory(newInv, newCounts);
        // temporarily set all equipment to -1
        newInv = new int[6];
        for (int i = 0; i < 6; i++)
        {
            newInv[i] = -1;
        }
        newCounts = new int[6];
        for (int i = 0; i < 6; i++)
        {
            newCounts[i] = 0;
        }
        updateEquipment(newInv, newCounts);

        newInv = new int[25];
        for (int i = 0; i < 25; i++)
        {
            newInv[i] = -1;
        }
        newCounts = new int[25];
        for (int i = 0; i < 25; i++)
        {
            newCounts[i] = 0;
        }
        updateBankVault(newInv, newCounts);
    }

    // method used by weapon forge
    public int GetForgableItemCount(int id)
    {
        // Adds up to three sources: one if there are at least 100 ores of the weapon's tier, one
        // if siegePassTier is 4 or more, and one per inventory slot holding this id when the
        // weapon is Forgeable; e.g. tier 2, oreCounts[2]=150, siegePassTier 1 and two matching
        // slots give 1+0+2=3.
        int count = 0;
        // An id with no config asset is no weapon, so nothing of it can be forged.
        Weapon weapon = OnDemandLoader.Load<Weapon>("config/"+id);
        if (weapon == null)
        {
            return count;
        }
        // Only tiers 0 to 6 index oreCounts; higher tiers are logged and skip the ore check.
        int tier = (int)weapon.WeaponLevel;
        if (tier > 6)
        {
            Debug.Log(weapon.weaponType + " " + weapon.WeaponLevel);
        }
        Debug.Log("tier is " + tier);
        if (tier < 7 && ForgeController.oreCounts[tier] >= 100)
        {
            count++;
        }

        if (ForgeController.siegePassTier >= 4)
        {
            count++;
        }

        foreach (int itemId in inventoryItems)
        {
            if (weapon.Forgeable && itemId == id)
            {
                count++;
            }
        }

        return count;
    }

    /// <summary>
    /// Counts slots holding the id, not stack sizes: one slot with a count of 5 adds 1.
    /// </summary>
    public int GetItemCount(int id)
    {
        int count = 0;
        foreach (int itemId in inventoryItems)
        {
            if (itemId == id)
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Keys are inventory 0-23, equipment 0-5, quick-access 18-23 and vault 0-24; a slot object
    /// missing from the scene makes the Find chain throw.
    /// </summary>
    void InitializeDictionaries()
    {
        // initialize dictionaries
        for (int i = 0; i < 24; i++)
        {
            inventoryItemsDict.Add(i, GameObject.Find("inventory_item_" + i).GetComponent<Image>());
        }

        for (int i = 0; i < 6; i++)
        {
            equipmentItemsDict.Add(i, GameObject.Find("equipment_item_" + i).GetComponent<Image>());
        }

        // Quick-access keys start at 18 so the bar shares its indices with inventory slots 18 to
        // 23.
        for (int i = 18; i < 24; i++)
        {
            quickAccessItemsDict.Add(i, GameObject.Find("qa_item_" + i).GetComponent<Image>());
        }

        for (int i = 0; i < 25; i++)
        {
            GameObject vaultSlot = GameObject.Find("Vault_item_"+i);
            bankVaultItemsDict.Add(i, vaultSlot.GetComponent<Image>()); 
            //finds the child where the vault item count is stored and blanks the text
            vaultSlot.transform.GetComponentInChildren<TMP_Text>().text = "";
            
        }
    }
    // updates all info + sets up image for first load
    public void updateEquipment(int[] equipmentIds, int[] equipmentCounts)
    {
        for (int i = 0; i < 6; i++)
        {
            equipment[i] = null;
            equipmentItems[i] = equipmentIds[i];
            equipmentItemCounts[i] = equipmentCounts[i];
            // Every equipment id is rendered, including -1; whether the returned sprite is null
            // decides the slot's colour below.
            equipment[i] = UIManager.Instance.RenderItem(equipmentIds[i]);
        }

        // if using inventory update
        if (UIManager.Instance.Inventory.activeSelf)
        {
            // update actual UI
            for (int i = 0; i < 6; i++)
            {
                equipmentItemsDict[i].sprite = equipment[i];
                // A slot with no sprite is made transparent instead of showing a blank white
                // Image.
                if (equipment[i] != null)
                {
                    equipmentItemsDict[i].color = Color.white;
                }
                else
                {
                    equipmentItemsDict[i].color = Color.clear;
                }
            }
        }
    }

    /// <summary>
    /// itemIds and counts must hold at least 24 entries; each slot's description is cached for
    /// EnterSlot's inspect text.
    /// </summary>
    public void updateInventory(int[] itemIds, int[] counts)
    {
        for (int i = 0; i < 24; i++)
        {
            inventory[i] = null;
            inventoryItems[i] = itemIds[i];
            inventoryItemCounts[i] = counts[i];
            if (inventoryItems[i] != -1)
            {
                inventory[i] = UIManager.Instance.RenderItem(itemIds[i]);
                itemDescriptions[i] = ItemDef.GetInstance().getDescription(itemIds[i]);
            }
            else
            {
                // Empty slots get an empty description instead of keeping the previous item's.
                itemDescriptions[i] = "";
            }
        }

        // if using inventory update
        if (UIManager.Instance.Inventory.activeInHierarchy)
        {
            // update actual UI
            for (int i = 0; i < 24; i++)
            {
                inventoryItemsDict[i].sprite = inventory[i];
                if (inventory[i] != null)
                {
                    inventoryItemsDict[i].color = Color.white;
                }
                else
                {
                    inventoryItemsDict[i].color = Color.clear;
                }
            }
        }

        // The quick-access bar is refreshed whether or not the inventory is open.
        for (int i = 18; i < 24; i++)
        {
            quickAccessItemsDict[i].sprite = inventory[i];
            if (inventory[i] != null)
            {
                quickAccessItemsDict[i].color = Color.white;
            }
            else
            {
                quickAccessItemsDict[i].color = Color.clear;
            }
        }
    }

    /// <summary>
    /// Copies the cached vault sprites to their Images without re-rendering, so a vault opened
    /// after a hidden update shows current items.
    /// </summary>
    public void bankVaultRefresh()
    {
        for (int i = 0; i < 25; i++)
        {
            bankVaultItemsDict[i].sprite = bankVault[i];
            if (bankVault[i] != null)
            {
                bankVaultItemsDict[i].color = Color.white;
            }
            else
            {
                bankVaultItemsDict[i].color = Color.clear;
            }
        }
    }

    /// <summary>
    /// itemIds and counts must hold at least 25 entries; each slot's count label is cleared first
    /// and refilled only for displayable items.
    /// </summary>
    public void updateBankVault(int[] itemIds, int[] counts)
    {
        for (int i = 0; i < 25; i++)
        {
            bankVault[i] = null;
            bankVaultItems[i] = itemIds[i];
            bankVaultItemCounts[i] = counts[i];
            // Passing true includes inactive children, so the count label is found even while
            // hidden.
            var text = bankVaultItemsDict[i].GetComponentInChildren<TMP_Text>(true);
            text.SetText("");
            // A slot shows a sprite and count only if "items/<id>" loads and carries
            // InventoryItemStats; otherwise it looks empty although bankVaultItems still holds the
            // id.
            if (bankVaultItems[i] != -1)
            {
                var inventoryItem = OnDemandLoader.Load<GameObject>("items/" + itemIds[i]);
                if (inventoryItem != null)
                {
                    var stats = inventoryItem.GetComponent<InventoryItemStats>();
                    if (stats != null)
                    {
                        bankVault[i] = UIManager.Instance.RenderItem(itemIds[i]);
                        text.SetText(counts[i].ToString());
                    }
                }
            }
        }

        if (UIManager.Instance.getInterface<GameObject>("BankVaultCanvas").activeInHierarchy)
        {
            // update actual UI
            for (int i = 0; i < 25; i++)
            {
                bankVaultItemsDict[i].sprite = bankVault[i];
                if (bankVault[i] != null)
                {
                    bankVaultItemsDict[i].color = Color.white;
                }
                else
                {
                    bankVaultItemsDict[i].color = Color.clear;
                }
            }
        }
    }

    // show player inventory
    public void showInventory()
    {
        // Stops player updates while the inventory is open; hideInventory restores them only for a
        // living player.
        Player.Instance.updatePlayer = false;
        UIManager.Instance.showInterface("Inventory");
        AudioManager.Instance.playSound("inventory_open", 1f);
        
        Player.Instance.OnlyCastPlayerShadows(false, "PlayerUICamera");


        // Clearing then selecting slot 18, the first quick-access slot, gives gamepad focus a
        // start point and fires that slot's OnSelect.
        EventSystem.current.SetSelectedGameObject(null);
        EventSystem.current.SetSelectedGameObject(GameObject.Find("inventory_item_18"));

        // update actual UI
        for (int i = 0; i < 24; i++)
        {
            inventoryItemsDict[i].sprite = inventory[i];
            if (inventory[i] != null)
            {
                inventoryItemsDict[i].color = Color.white;
            }
            else
            {
                inventoryItemsDict[i].color = Color.clear;
            }
        }
        // update actual UI
        for (int i = 0; i < 6; i++)
        {
            equipmentItemsDict[i].sprite = equipment[i];
            if (equipment[i] != null)
            {
                equipmentItemsDict[i].color = Color.white;
            }
            else
            {
                equipmentItemsDict[i].color = Color.clear;
            }
        }

		// Each named text object is found by name and given its stored value, so each name must
		// match an active object with a TMP_Text.
		for(int i = 0; i < this.point_ui_element_names.Length; i++){
			GameObject.Find(this.point_ui_element_names[i]).GetComponent<TMP_Text>().text = this.point_ui_element_values[i];
		}
    }

    // hide inventory and update items to small UI
    public void hideInventory()
    {
        UIManager.Instance.hideInterface("Inventory");
        // The later call passes IsAlive(), so a dead player ends with false for "PlayerUI".
        Player.Instance.OnlyCastPlayerShadows(true, "PlayerUI");
        Player.Instance.updatePlayer = Player.Instance.IsAlive();
        AudioManager.Instance.playSound("inventory_close", 1f);
        Player.Instance.OnlyCastPlayerShadows(Player.Instance.IsAlive(), "PlayerUI");

        // update actual UI
        for (int i = 18; i < 24; i++)
        {
            quickAccessItemsDict[i].sprite = inventory[i];
            if (inventory[i] != null)
            {
                quickAccessItemsDict[i].color = Color.white;
            }
            else
            {
                quickAccessItemsDict[i].color = Color.clear;
            }
        }
    }

    // toggle inventory
    public void ToggleInventory()
    {
        // The inventory cannot be toggled while the bank vault is open.
        if (!UIManager.Instance.BankVaultCanvas.activeInHierarchy)
        {
            if (UIManager.Instance.Inventory.activeInHierarchy)
            {
                hideInventory();
            }
            else
            {
                showInventory();
            }
        }
        
    }

 }
