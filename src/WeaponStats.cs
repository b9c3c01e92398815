/*
 * One stat bar in the weapon stats panel, with a base fill, an upgraded fill and a max value text.
 * StatDataType tags the bar with the stat it shows.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class WeaponStats : MonoBehaviour
{
    public DataType StatDataType;

    [SerializeField] private Image baseValue_Fill;
    [SerializeField] private Image upgradedValue_Fill;
    [SerializeField] private TMP_Text maxValue_Text;

    private readonly Color maxLevelColour = new Color(1, .463f, 0);

    public Image GetBaseValue() { return baseValue_Fill; }
    public Image GetUpgradedValue() { return upgradedValue_Fill; }
    public TMP_Text GetMaxValue() {  return maxValue_Text; }

    public void SetMaxLevelLineColour(bool isMaxLevel)
    {
        baseValue_Fill.color = isMaxLevel ? maxLevelColour : Color.white;
        // At max level the base fill turns orange and the upgraded fill empties; below max only
        // the colour resets to white.
        if(isMaxLevel)
            upgradedValue_Fill.fillAmount = 0;
    }

    public enum DataType
    {
        DAMAGE,
        MAG_SIZE,
        FIRE_RATE,
        CRIT_DAMAGE,
        RANGE,
        EXPLOSION_RADIUS,
        ADS_SPEED,
        BULLET_COUNT
    }
}
