/*
 * Destroys its own GameObject a serialized number of seconds after Start.
 */
using UnityEngine;

public class DestroyAfterTime : MonoBehaviour
{
    [SerializeField] private float Time;

    private void Start()
    {
        Destroy(gameObject, Time);
    }
}
