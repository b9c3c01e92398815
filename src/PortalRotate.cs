/*
 * Spins the object around its local z axis at a random speed per instance.
 */
using UnityEngine;

public class PortalRotate : MonoBehaviour
{
    float speed;

    private void Awake() {
        speed = Random.Range(2.5f, 25f);
    }

    void Update()
    {
        transform.Rotate(Vector3.forward * (speed * Time.deltaTime));
    }
}
