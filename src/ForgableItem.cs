using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// When a forgable item is initalized, a game object ( this class ) is created
/// which allows the user to select which item they'd like to forge.
/// </summary>
public class ForgableItem : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
{
    [SerializeField]
    private Image forgableItemIcon;
    
    [System.NonSerialized]
    public int itemIDRepresentation = -1;
    
    private Button thisButton;

    private WeaponStatsManager statsManager;
    
    void Awake()
    {
        // The prefab needs a Button component on the same object.
        thisButton = GetComponent<Button>();
        // UIManager.Instance must already exist when this item is instantiated.
        statsManager = UIManager.Instance.WeaponStatsManager;

        // The icon stays hidden until SetSprite assigns an item.
        forgableItemIcon.enabled = false;
        thisButton.onClick.AddListener(HandleForge);
    }

    /*
     * Spawns the large forge item and texture on to the panel
     */
    private void HandleForge()
    {
        ForgeController forgeController = UIManager.Instance.ForgeController;
        // Starts from zero scale so the OutBack tween pops the preview in each time an item is
        // clicked.
        forgeController.GetBigPicture().transform.localScale = Vector3.zero;
        
        forgeController.GetBigPicture().sprite = GetNextLevelWeaponSprite();
        
        forgeController.GetForgeButton().gameObject.SetActive(true);
        forgeController.GetBigPicture().transform.DOScale(Vector3.one, 0.25f).SetEase(Ease.OutBack);
        forgeController.GetBigPicture().enabled = true;

        // The forge button sends this ID, so it must match the item whose preview is shown.
        forgeController.CurrentItemIDInForge = itemIDRepresentation;
    }

    Sprite GetNextLevelWeaponSprite()
    {
        Weapon weapon = OnDemandLoader.Load<Weapon>("config/" + itemIDRepresentation);
        Weapon.WEAPONLEVEL currentLevel = weapon.WeaponLevel;
        // At the last level there is no next sprite, so the current item's own render is shown.
        bool isMaxLevel = currentLevel == (Weapon.WEAPONLEVEL)(weapon.WeaponLevels.Length - 1);
        // The clamp keeps the index inside WeaponLevels. With 3 levels and current level 2, the
        // index stays at 2.
        int indexClamp = Mathf.Clamp((int)currentLevel + 1, 0, weapon.WeaponLevels.Length - 1);

        Weapon nextLevelWeapon = weapon.WeaponLevels[indexClamp];
        // The next level's SOName must parse as an integer item ID, or int.Parse throws.
        int nextRenderItem = isMaxLevel ? itemIDRepresentation : int.Parse(nextLevelWeapon.SOName);
        return UIManager.Instance.RenderItem(nextRenderItem);
    }
    
    
    public Image GetIcon()
    {
        return forgableItemIcon;
    }

    public void SetSprite(int forgedItemID)
    {
        forgableItemIcon.enabled = true;
        
        forgableItemIcon.sprite = UIManager.Instance.RenderItem(forgedItemID);
        gameObject.name = "ForgableItem_" + forgedItemID;

        // Must be set before the hover or selection handlers run, since they read this ID.
        itemIDRepresentation = forgedItemID;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        TweenScale(true);
        ShowWeaponStats();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        TweenScale(false);
        HideWeaponStats();
    }

    public void OnSelect(BaseEventData eventData)
    {
        TweenScale(true);
        ShowWeaponStats();
    }

    public void OnDeselect(BaseEventData eventData)
    {
        TweenScale(false);
        HideWeaponStats();
    }

    private void ShowWeaponStats()
    {
        statsManager.GetCanvasGroup().DOFade(1,0.15f);
        statsManager.SetWeaponStatData(OpenWeaponStatType.Forge, itemIDRepresentation);
    }

    private void HideWeaponStats()
    {
        statsManager.GetCanvasGroup().DOFade(0, 0.15f);
    }

    /// <summary>
    /// Increases the scale of the item by a set amount, but ignores the background for a more fluid look.
    /// </summary>
    /// <param name="up">True set the scale slightly higher, false it restores the original scale</param>
    private void TweenScale(bool up)
    {
        // Scales only the first child, so the button background keeps its size.
        transform.GetChild(0).DOScale(up ? (Vector3.one * 1.15f) : Vector3.one, .15f);
    }
    
}
