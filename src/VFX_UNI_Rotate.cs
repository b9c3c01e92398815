using UnityEngine;

/// <summary>
/// Spins this object around its local Y axis at a constant rate.
/// </summary>
public class VFX_UNI_Rotate : MonoBehaviour
{
    public float RotationSpeed = 120f;

    // Update is called once per frame
    void Update()
    {
        // Scaling by deltaTime gives degrees per second, so 120 makes one full turn every 3
        // seconds at any frame rate.
        transform.Rotate(0, RotationSpeed * Time.deltaTime, 0);
    }
}
