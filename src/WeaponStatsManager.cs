/*
 * Drives a weapon-stats panel. The panel is moved and pivoted for whichever window opened it, then
 * each stat gets a bar for the current level and a bar for the next level. SetWeaponStatData is
 * the entry point and HideCall fades the panel out. Most stats are divided by a fixed maximum to
 * get a 0..1 fill, and DOTween animates the bars and the canvas group's alpha. A weapon that is
 * not forgeable only fades the panel out and leaves the bars as they were.
 */
using DG.Tweening;
using NaughtyAttributes;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class WeaponStatsManager : MonoBehaviour {
    [SerializeField] private CanvasGroup weaponStatsCanvasGroup;
    [SerializeField] private TMP_Text forgeWeaponName;

    [SerializeField] private WeaponStats[] allWeaponStats;
    [SerializeField] private Image itemSprite;

    private readonly Vector2 storePivotPoint = new Vector2(0.5f, 0.5f);
    /// <summary>
    /// A pivot outside 0..1 places the reference point beyond the panel's own rectangle, which
    /// offsets the panel from its anchored position.
    /// </summary>
    private readonly Vector2 inventoryPivotPoint = new Vector2(-0.6f, -0.93f);
    private readonly Vector2 forgePivotPoint = new Vector2(0, 0f);


    [SerializeField] private Vector2 forgePosition;
    [SerializeField] private Vector2 storePosition;
    [SerializeField] private Vector2 inventoryPosition;

    private RectTransform rect => transform as RectTransform;

    #region PublicFunctions
    public CanvasGroup GetCanvasGroup() { return weaponStatsCanvasGroup; }
    #endregion
    public void HideCall() {
        GetCanvasGroup().DOFade(0, 0.15f);
    }

    public void SetWeaponStatData(OpenWeaponStatType weaponStatType, int currentWeaponID) {
        var pivotPoint = storePivotPoint;
        // Starts from the store pivot vector used as a position; each named case replaces it, so
        // only an unmatched type keeps it.
        var position = storePivotPoint;
        Weapon currentWeapon = OnDemandLoader.Load<Weapon>("config/" + currentWeaponID);

        //Check which window has called this function
        switch (weaponStatType) {
            case OpenWeaponStatType.Base:
                pivotPoint = storePivotPoint;
                position = storePosition;
                itemSprite.gameObject.SetActive(false);
                break;
            case OpenWeaponStatType.Forge:
                pivotPoint = forgePivotPoint;
                position = forgePosition;
                itemSprite.gameObject.SetActive(false);
                break;
            // Only the inventory view shows the item icon, built from the whole icon texture with
            // a bottom-left pivot at one pixel per unit.
            case OpenWeaponStatType.Inventory:
                pivotPoint = inventoryPivotPoint;
                position = inventoryPosition;

                Rect rectangle = new Rect(0f, 0f, currentWeapon.assetIcon.width, currentWeapon.assetIcon.height);
                itemSprite.sprite = Sprite.Create(currentWeapon.assetIcon, rectangle, new Vector2(0, 0), 1);
                itemSprite.gameObject.SetActive(true);
                break;
            case OpenWeaponStatType.Exchange:
                pivotPoint = inventoryPivotPoint;
                position = inventoryPosition;
                itemSprite.gameObject.SetActive(false);
                break;
            default:
                break;
        }

        rect.pivot = pivotPoint;
        rect.anchoredPosition = position;

        int weaponLevel = (int)currentWeapon.WeaponLevel;
        // maxLevel is true when the current level is the last entry in WeaponLevels.
        bool maxLevel = weaponLevel == currentWeapon.WeaponLevels.Length - 1;
        // With 4 levels, level 1 targets entry 2, while level 3 is max and clamps to itself, entry
        // 3.
        int nextLevel = Mathf.Clamp(weaponLevel + 1, 0, currentWeapon.WeaponLevels.Length - 1);
        Weapon targetWeapon = currentWeapon.WeaponLevels[nextLevel];

        if (currentWeapon.Forgeable) {
            weaponStatsCanvasGroup.DOFade(1, 0.25f);

            // The forge-tracker packet is sent on each call for a forgeable weapon, before any bar
            // is updated.
            PacketManager.sendForgeWeaponTrackers(currentWeaponID);

            foreach (WeaponStats weaponStat in allWeaponStats) {
                // The upgrade bar is zeroed at once, so its tween starts from empty rather than
                // from the previous weapon's value.
                weaponStat.GetUpgradedValue().fillAmount = 0;

                weaponStat.SetMaxLevelLineColour(maxLevel);

                float maxDataValue = 0;
                float normalizedValue = 0;
                float currentValue = 0;
                float targetValue = 0;

                // reset traits that are only nessecary on certain weapons
                foreach (WeaponStats stat in allWeaponStats) {
                    // Every stat is re-enabled first, then bullet count is hidden unless the
                    // weapon is a shotgun and explosion radius unless it is a rocket launcher;
                    // this pass repeats for each outer stat.
                    stat.gameObject.SetActive(true);
                    if (!currentWeapon.isShotgun && stat.StatDataType == WeaponStats.DataType.BULLET_COUNT) {
                        stat.gameObject.SetActive(false);
                    }
                    if (!currentWeapon.isRocketLauncher && stat.StatDataType == WeaponStats.DataType.EXPLOSION_RADIUS) {
                        stat.gameObject.SetActive(false);
                    }
                }


                // Each case sets the displayed number and two fills, the current value and the
                // next level's value, both over the same maximum.
                switch (weaponStat.StatDataType) {
                    case WeaponStats.DataType.DAMAGE:
                        maxDataValue = currentWeapon.isRocketLauncher ? 2000 : 500;
                        // Shotgun damage counts every pellet, so 50 max damage with 8 bullets per
                        // tap shows 400 and fills 0.8 of 500.
                        var currentDamage = currentWeapon.isShotgun ? currentWeapon.maxDamage * currentWeapon.bulletsPerTap : currentWeapon.maxDamage;
                        currentValue = currentDamage;
                        normalizedValue = currentDamage / maxDataValue;
                        targetValue = (currentWeapon.isShotgun ? targetWeapon.maxDamage * targetWeapon.bulletsPerTap : targetWeapon.maxDamage) / maxDataValue;
                        break;
                    case WeaponStats.DataType.FIRE_RATE:
                        // Fire rate uses no maximum: the number shown is shots per second and the
                        // fill is 1 minus the cooldown, so a 0.25 s cooldown shows 4.0 and fills
                        // 0.75.
                        currentValue = (1f / currentWeapon.shootCooldown);
                        normalizedValue = 1 - currentWeapon.shootCooldown;
                        targetValue = 1 - targetWeapon.shootCooldown;
                        break;
                    case WeaponStats.DataType.MAG_SIZE:
                        maxDataValue = 100;
                        currentValue = currentWeapon.ammoClipAmount;
                        // 30 rounds on the 100 scale fills 0.3.
                        normalizedValue = currentWeapon.ammoClipAmount / maxDataValue;
                        targetValue = targetWeapon.ammoClipAmount / maxDataValue;
                        break;
                    case WeaponStats.DataType.CRIT_DAMAGE:
                        maxDataValue = 500;
                        // Crit damage is a flat 1.1 times max damage, so 100 shows 110.0 and fills
                        // 0.22.
                        currentValue = currentWeapon.maxDamage * 1.1f;
                        normalizedValue = (currentWeapon.maxDamage * 1.1f) / maxDataValue;
                        targetValue = (targetWeapon.maxDamage * 1.1f) / maxDataValue;
                        break;
                    case WeaponStats.DataType.RANGE:
                        // Rocket launchers and snipers use a 2000 scale and other weapons 250, so
                        // a range of 500 fills 0.25 on the larger scale.
                        maxDataValue = (currentWeapon.isRocketLauncher || currentWeapon.isSniper) ? 2000 : 250;
                        currentValue = currentWeapon.effectiveRange;
                        normalizedValue = currentWeapon.effectiveRange / maxDataValue;
                        targetValue = targetWeapon.effectiveRange / maxDataValue;
                        break;
                    case WeaponStats.DataType.EXPLOSION_RADIUS:
                        maxDataValue = 15;
                        currentValue = currentWeapon.explosionRadius;
                        normalizedValue = currentWeapon.explosionRadius / maxDataValue;
                        targetValue = targetWeapon.explosionRadius / maxDataValue;
                        break;
                    case WeaponStats.DataType.ADS_SPEED:
                        maxDataValue = 15;
                        currentValue = currentWeapon.zoomSpeed;
                        // Inverted: zoomSpeed 3 on the 15 scale fills 0.8.
                        normalizedValue = 1 - (currentWeapon.zoomSpeed / maxDataValue);
                        targetValue = 1 - (targetWeapon.zoomSpeed / maxDataValue);
                        break;
                    case WeaponStats.DataType.BULLET_COUNT:
                        maxDataValue = 10;
                        currentValue = currentWeapon.bulletsPerTap;
                        normalizedValue = currentWeapon.bulletsPerTap / maxDataValue;
                        targetValue = targetWeapon.bulletsPerTap / maxDataValue;
                        break;
                    default:
                        break;
                }


                // The title shows level plus one, so level 0 reads Level 1, and shows Max on the
                // last level; it is rewritten for every stat.
                forgeWeaponName.text = $"[Level<color=#ff7600><b> {(!maxLevel ? (weaponLevel + 1).ToString() : "Max")}</b></color>] <size=75%>{currentWeapon.name} Stats</size>";
                weaponStat.GetMaxValue().text = currentValue.ToString("F1");

                // At max level the upgrade bar tweens to empty, since there is no next level to
                // preview.
                if (maxLevel) { targetValue = 0; }

                // Both bars tween over 0.2 s with an InSine ease, and the Image clamps any fill
                // above 1.
                DOTween.To(() => weaponStat.GetBaseValue().fillAmount, x => weaponStat.GetBaseValue().fillAmount = x, normalizedValue, 0.2f).SetEase(Ease.InSine);
                DOTween.To(() => weaponStat.GetUpgradedValue().fillAmount, x => weaponStat.GetUpgradedValue().fillAmount = x, targetValue, 0.2f).SetEase(Ease.InSine);
            }
        }
        else {
            // Non-forgeable weapons fade the panel out faster than forgeable ones fade it in, 0.15
            // s against 0.25 s.
            weaponStatsCanvasGroup.DOFade(0, 0.15f);
        }
    }
}
