/*
 * Shows a world-space health bar that turns to face the player's first-person camera while
 * visible. SetHealth stores the new fraction, and Update compares it with the last value it saw. A
 * difference counts as a hit: Update stamps the hit time and keeps the container active until more
 * than MAX_TIME_ALLOWED seconds have passed.
 */
using UnityEngine;
using UnityEngine.UI;
public class HealthBar : MonoBehaviour
{
    [SerializeField]
    private GameObject container;
    [SerializeField] 
    private Image healthBarFill;
    [SerializeField]
    private CanvasGroup canvasGroup;

    private float previousHealth = 1f;
    private float normalizedHealth = 1f;

    public bool ShowBar = true;

    private float lastHitTime;
    private const float MAX_TIME_ALLOWED = 3f;
    void Start()
    {
        container.SetActive(false);
    }
    public void SetHealth(float normalizedHealth)
    {
        // Lerp maps 0 to pure red and 1 to pure green, so 0.5 gives an even mix of both.
        healthBarFill.color = Color.Lerp(Color.red, Color.green, normalizedHealth);
        healthBarFill.fillAmount = normalizedHealth;
        this.normalizedHealth = normalizedHealth;
    }

    public GameObject GetContainer()
    {
        return container;
    }
    public CanvasGroup GetCanvasGroup()
    {
        return canvasGroup;
    }
    void Update()
    {
        if (Player.Instance != null && container.activeInHierarchy)
        {
            transform.rotation = Quaternion.LookRotation(Player.Instance.GetPlayerFirstPersonCameraPosition() - transform.position);
        }

        if (ShowBar)
        {
            if (GotHit())
            {
                lastHitTime = Time.time;
                previousHealth = normalizedHealth;

            }

            // For example, a hit at t=10 keeps the bar shown through t=13 and hides it on the
            // first frame after.
            container.SetActive(Time.time - lastHitTime <= MAX_TIME_ALLOWED);
        }
    }

    private bool GotHit()
    {
        return (previousHealth != normalizedHealth);
    }
}
