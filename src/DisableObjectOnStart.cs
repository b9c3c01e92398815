/*
 * Deactivates its own GameObject at Start, after its Awake and OnEnable have run.
 */
using UnityEngine;

public class DisableObjectOnStart : MonoBehaviour
{
    private void Start()
    {
        gameObject.SetActive(false);
    }
}
