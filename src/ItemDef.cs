/*
 * Looks up item properties by numeric id from the Weapon config assets under config/, through one
 * shared instance. Every getter treats id -1 as an empty slot and returns a neutral value (false,
 * 0, -1, an empty string or WEAPON_TYPE.NONE) without loading anything. Any other id loads config/
 * plus the id on every call. Name, level and description come back wrapped in rich-text tags,
 * ready to display.
 */
using UnityEngine;

public class ItemDef
{
    private static ItemDef instance = new ItemDef();

    public static ItemDef GetInstance()
    {
        if (instance == null)
            instance = new ItemDef();
        return instance;
    }

    public int GetTotalItems()
    {
        // Counts every Weapon asset under config/ and subtracts one.
        return OnDemandLoader.LoadAll<Weapon>("config/").Length - 1;
    }

    public bool isStackable(int id)
    {
        if (id == -1)
            return false; //null item

        //weapons are not stackable
        if (OnDemandLoader.Load<Weapon>("config/" + id).maxStack == -1)
            return false;
        return true;
    }

    public int getItemID(int id)
    {
        if (id == -1)
            return -1; //null item

        return id;
    }

    public int getItemSlot(int id)
    {
        if (id == -1)
            return -1; //null item

        return OnDemandLoader.Load<Weapon>("config/" + id).WearSlot;
    }

    public bool isWearable(int id)
    {
        if (id == -1)
            return false; //null item

        // A WearSlot of -1 means not wearable. getItemSlot returns this same field, so it also
        // gives -1 for non-wearables.
        if (OnDemandLoader.Load<Weapon>("config/" + id).WearSlot == -1)
            return false;
        return true;
    }

    public string getProjectile(int id)
    {
        if (id == -1)
            return "";

        return OnDemandLoader.Load<Weapon>("config/" + id).projectile;
    }

    public string getFireSound(int id)
    {
        if (id == -1)
            return "";
        return OnDemandLoader.Load<Weapon>("config/" + id).fireSound;
    }

    public string getEmptyShotSound(int id)
    {
        if (id == -1)
            return "";
        return OnDemandLoader.Load<Weapon>("config/" + id).emptySound;
    }

    public string getItemName(int id)
    {
        if (id == -1)
            return ""; //null item 

        string itemName = OnDemandLoader.Load<Weapon>("config/" + id).name;
        return $"<b>{itemName}</b>";
    }

    public string getItemLevel(int id)
    {
        if (id == -1)
            return ""; //null item 

        Weapon item = OnDemandLoader.Load<Weapon>("config/" + id);

        // Items that are not forgeable show no level text at all.
        if (!item.Forgeable)
            return "";

        // Levels are shown one-based, so a stored level 0 displays as "Level 1" and a stored level
        // 2 as "Level 3".
        int displayLevel = (int) item.WeaponLevel + 1;

        return $"[<color=#FFFFFF><b>Level {(displayLevel)}</b></color>]";
    }

    public float getReloadTime(int id)
    {
        if (id == -1)
            return 0; //null item

        return OnDemandLoader.Load<Weapon>("config/" + id).reloadTime;
    }

    public int getMaxAmmo(int id)
    {
        if (id == -1)
            return 0; //null item

        return OnDemandLoader.Load<Weapon>("config/" + id).ammoClipAmount;
    }

    public Weapon.WEAPON_TYPE getType(int id)
    {
        if (id == -1)
            return Weapon.WEAPON_TYPE.NONE;

        return OnDemandLoader.Load<Weapon>("config/" + id).weaponType;
    }

    public string getDescription(int id)
    {
        if (id == -1)
            return ""; //null item 

        string description = OnDemandLoader.Load<Weapon>("config/" + id).description;

        return $"<color=#FFFFFF>{description}</color>"; //description
    }

    public bool isThrowable(int id)
    {
        if (id == -1)
            return false; //null item

        return OnDemandLoader.Load<Weapon>("config/" + id).isThrowable;
    }
}
