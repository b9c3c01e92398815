/*
 * Blocks player updates while this object is enabled and restores them when it is disabled, doing
 * nothing while no Player instance exists.
 */
using UnityEngine;

public class UIMouseUnblock : MonoBehaviour
{
    private void OnDisable()
    {
        if (Player.Instance != null)
        {
            Player.Instance.updatePlayer = true;
        }
    }

    private void OnEnable()
    {
        if (Player.Instance != null)
        {
            Player.Instance.updatePlayer = false;
        }
    }
}
