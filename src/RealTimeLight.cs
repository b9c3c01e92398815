/*
 * Checks every frame and switches this light on only while the player is closer than
 * enabledDistance, so with the default of 0 it stays off.
 */
using UnityEngine;

public class RealTimeLight : MonoBehaviour
{
    private Light _light;
    
    [SerializeField] private float enabledDistance;

    private void Awake()
    {
        _light = GetComponent<Light>();
    }

    private void Update()
    {
        var distanceToTarget = Vector3.Distance(transform.position, Player.Instance.transform.position);
        _light.enabled = distanceToTarget < enabledDistance;
    }
}
