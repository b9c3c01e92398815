/*
 * On Start, spawns the health bar prefab as a child, positioned at an offset from the head
 * transform, and hides its container when ShowHealthbar is off.
 */
using UnityEngine;


public class NPCHealthBar : MonoBehaviour
{
    [SerializeField]private bool ShowHealthbar;
    [SerializeField]private HealthBar healthbarPrefab;

    [SerializeField] public Transform HeadTransform;
    [SerializeField][Range(0f, 5f)] private float yOffset = 0.5f;
    [SerializeField] private float zOffset = 0.5f;
    [System.NonSerialized]public HealthBar healthBar;

    private void Start()
    {
        // Example: the defaults 0.5 and 0.5 place the bar at head plus (0, 0.5, 0.5) in world
        // axes.
        var offset = Vector3.zero + new Vector3(0, yOffset, zOffset);
        // Create the healthbar canvas
        healthBar = Instantiate(healthbarPrefab, HeadTransform.position + offset, Quaternion.identity, this.transform);
        // The bar is still created while hidden, so NPC code that sets health on it still finds
        // it.
        if (!ShowHealthbar)
        {
            healthBar.GetContainer().SetActive(false);
            healthBar.ShowBar = this.ShowHealthbar;
        }
    }
}
