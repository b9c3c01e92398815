/*
 * Mirrors a list of ground items into the world and shows a pick-up prompt for one in reach.
 * UpdateGroundItems destroys every previously spawned item, then spawns a prefab for each id. Each
 * item gets an outline material and is placed above the terrain with a colour-coded glow, and
 * coins also get a spin animation and a fountain effect. Every frame, Update clears the prompt and
 * looks for the first stored item within 2 units of the player. If one is found, it fills the
 * prompt with that item's level and name and hands the item to the player as the interactable
 * ground item.
 */
using TMPro;
using UnityEngine;

public class GroundItemManager : MonoBehaviour
{
    public static GroundItemManager Instance { get; private set; }
    /// <summary>
    /// A reused two-slot buffer: slot 0 holds a renderer's own material and slot 1 holds the shared
    /// outline material.
    /// </summary>
    private readonly Material[] materialTemp = new Material[2];
    private Material outlineMaterial;
    private TMP_Text interactText;
    /// <summary>
    /// Holds at most 64 spawned items, and index i matches the i-th entry of the arrays passed to
    /// UpdateGroundItems.
    /// </summary>
    private readonly GameObject[] groundItems = new GameObject[64];
    public static bool InteractingWithItem = false;

    private static readonly Color WeaponColor = Color.yellow;
    private static readonly Color ExplosiveColor = Color.red;
    private static readonly Color MeleeColor = Color.magenta;
    private static readonly Color ConsumableColor = Color.green;
    private static readonly Color CoinColor = Color.blue;
    private static readonly Color MiscColor = Color.white;

    private static readonly int OutlineColor = Shader.PropertyToID("_OutlineColor");

    void Awake()
    {
        Instance = this;
        outlineMaterial = OnDemandLoader.Load<Material>("Materials/Shaders/Weapon_Outline/OutlineMaterial");
        interactText = UIManager.Instance.itemInteractMessage;
    }

    public void UpdateGroundItems(int count, int[] ids, int[] x, int[] z)
    {
        foreach (var item in groundItems)
            if (item != null)
                Destroy(item);

        // Caps the count at the array size, so a count of 80 spawns only 64 items. The ids, x and
        // z arrays must each hold at least that many entries.
        if (count >= 64) count = 64;

        for (var i = 0; i < count; i++)
        {
            var groundItemPrefab = OnDemandLoader.Load<GameObject>("items/" + ids[i]);

            // An id with no prefab is skipped, so slot i gets no new item.
            if (groundItemPrefab == null) continue;

            var groundItem = Instantiate(groundItemPrefab);

            var itemType = OnDemandLoader.Load<Weapon>("config/" + ids[i]).ItemType;
            // This must run before CreateItemGlow, which colours materials[1] and therefore needs
            // the outline material in the second slot.
            AssignOutlineMaterial(groundItem);

            CreateItemGlow(itemType, groundItem, i, x, z);

            // Runs after CreateItemGlow, so a coin keeps its own scale and position.
            if (IsCryptoCoin(itemType)) CreateCryptoCoin(groundItem, i, x, z);

            // Update turns this name back into the item id with int.Parse, so each prefab under
            // items/ needs its numeric id as its name.
            groundItem.name = groundItemPrefab.name;

            groundItems[i] = groundItem;
        }
    }

    private static bool IsCryptoCoin(ItemType type)
    {
        return type == ItemType.COIN;
    }

    private void CreateItemGlow(ItemType type, GameObject groundItem, int currIndex, int[] x, int[] z)
    {
        var itemGlow = OnDemandLoader.Load<GameObject>("gfx/DroppedItemGlow");

        groundItem.transform.localScale = Vector3.one * 1.1f; //Slight upscale of item
        Vector3 currPos = new Vector3(x[currIndex], 0, z[currIndex]);
        // The item floats 1 unit above the terrain height that World.getHeight reports at its x
        // and z.
        groundItem.transform.position = new Vector3(x[currIndex], World.Instance.getHeight(currPos) + 1, z[currIndex]);

        var psMain = Instantiate(itemGlow, groundItem.transform).GetComponent<ParticleSystem>().main;

        // Unlisted types fall back to the same white used for misc items.
        Color glowColor = type switch
        {
            ItemType.GUN => WeaponColor,
            ItemType.EXPLOSIVE => ExplosiveColor,
            ItemType.MELEE => MeleeColor,
            ItemType.CONSUMABLE => ConsumableColor,
            ItemType.COIN => CoinColor,
            ItemType.MISC => MiscColor,
            _ => MiscColor
        };

        foreach (MeshRenderer meshRenderer in groundItem.GetComponentsInChildren<MeshRenderer>())
            meshRenderer.materials[1].SetColor(OutlineColor, glowColor);

        psMain.startColor = glowColor;
    }

    private void CreateCryptoCoin(GameObject groundItem, int currIndex, int[] x, int[] z)
    {
        groundItem.transform.localScale =
            Vector3.one * 0.245f; //Up scaled to prevent z fighting, might prevent overlap but slight
        var animator = groundItem.AddComponent<Animator>();

        // Tilts the coin 90 degrees around x to lay it flat before the spin controller animates
        // it.
        animator.transform.eulerAngles = new Vector3(90, 0, 0);
        var spinController = OnDemandLoader.Load<RuntimeAnimatorController>("Crypto_Coins/CryptoSpin_Controller");

        animator.runtimeAnimatorController = spinController;
        animator.applyRootMotion = true;

        // The coin sits at a fixed height of 10.35, while its fountain effect is placed at terrain
        // height plus 1.
        Vector3 cryptoCoinPos = new Vector3(x[currIndex], 10.35f, z[currIndex]);
        animator.transform.position = cryptoCoinPos;

        var coinFountain = OnDemandLoader.Load<GameObject>("gfx/Coin_Fountain");

        Vector3 currPos = new Vector3(x[currIndex], 0, z[currIndex]);
        Vector3 coinEffectPos = new Vector3(x[currIndex], World.Instance.getHeight(currPos) + 1, z[currIndex]);

        Instantiate(coinFountain, coinEffectPos, Quaternion.identity, groundItem.transform);
    }

    private void AssignOutlineMaterial(GameObject groundItem)
    {
        foreach (MeshRenderer meshRenderer in groundItem.GetComponentsInChildren<MeshRenderer>())
        {
            materialTemp[0] = meshRenderer.material;
            materialTemp[1] = outlineMaterial;
            meshRenderer.materials = materialTemp;
        }
    }

    public void Update()
    {
        // The prompt and the flag are reset every frame, so they stay set only while some item is
        // within 2 units.
        if (interactText.gameObject != null)
            interactText.text = "";

        InteractingWithItem = false;

        foreach (var item in groundItems)
        {
            if (item == null)
                continue;

            // Takes the first item in array order that is within 2 units, which is not necessarily
            // the closest one.
            if (Vector3.Distance(Player.Instance.transform.position, item.transform.position) < 2f)
            {
                if (interactText.gameObject != null && interactText != null)
                {
                    InteractingWithItem = true;


                    ItemDef itemDef = ItemDef.GetInstance();

                    string itemName = itemDef.getItemName(int.Parse(item.name));
                    string itemLevel = itemDef.getItemLevel(int.Parse(item.name));

                    interactText.text = InputMessageHandler.Instance.Interpolate(
                        $"Press [[Interact]] to pick up: {itemLevel} [<color=#FF7600><b>{itemName}</b></color>]");
                }

                // This is set even when the prompt text is unavailable.
                Player.Instance.interactableGroundItem = item;
                return;
            }
        }
    }
}
