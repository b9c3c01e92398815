/*
 * Shows health as a fill bar with a trailing damage bar. The health fill jumps to the new ratio,
 * and Update drains the damage fill toward it at 0.25 per second, so going from 1.0 to 0.75 takes
 * one second.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PlayerHealthBar : MonoBehaviour
{
    public void ChangeMaxHealth(int newMaxHealth, int currentHealth)
    {
        maxHealth = newMaxHealth;
        ChangeHealth(currentHealth);
    }

    public void ChangeHealth(int currentHealth)
    {
        maxHealth = Mathf.Clamp(maxHealth, 0, 6000);

        // maxHealth has just been clamped to 0..6000, so 450 of 600 gives a fill of 0.75.
        float fill = Mathf.Clamp((float)currentHealth / maxHealth, 0, 1);
        healthImage.fillAmount = fill;

        // Healing raises the trailing bar at once, so it never sits below the health fill.
        if (healthImage.fillAmount > damageEffectImage.fillAmount)
        {
            damageEffectImage.fillAmount = healthImage.fillAmount;
        }

        healthText.SetText(currentHealth + "HP");
    }

    [SerializeField]
    private Image healthImage;
    [SerializeField]
    private Image damageEffectImage;
    [SerializeField]
    private TMP_Text healthText;
    
    private float maxHealth;
    private float damageEffectSpeed = 0.25f;

    // Update is called once per frame
    void Update()
    {
        if(damageEffectImage.fillAmount > healthImage.fillAmount)
        {
            damageEffectImage.fillAmount -= damageEffectSpeed * Time.deltaTime;
        }
        else
        {
            damageEffectImage.fillAmount = healthImage.fillAmount;
        }
    }
}
