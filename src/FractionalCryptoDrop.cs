/*
 * A dropped crypto pickup that does nothing until it has a target player. Within 16 units it
 * glides toward that player, and within 2 units it is collected: it plays a sound, reports its
 * drop type to the server, leaves the client's dropped-crypto list and destroys itself. A drop
 * that falls below y = -20 is removed the same way without being collected.
 */
using NaughtyAttributes;
using UnityEngine;

public class FractionalCryptoDrop : MonoBehaviour
{
    [SerializeField] private DropType dropType;
    [System.NonSerialized] public PlayerEntity targetPlayer;

    private Vector3 refVelocity;

    private void Update()
    {
        if (targetPlayer == null) return;

        if (transform.position.y < -20)
        {
            Client.Instance.DroppedCryptoInInstance.Remove(this);
            Destroy(gameObject);
        }

        var distanceToTarget = Vector3.Distance(transform.position, targetPlayer.transform.position);
        MovementToPlayer(distanceToTarget);
        TargetPlayerCollection(distanceToTarget);
    }

    private void MovementToPlayer(float distanceToTarget)
    {
        // SmoothDamp uses a 0.5 s smoothing time, and refVelocity carries the velocity from one
        // frame to the next.
        if (distanceToTarget <= 16f)
            transform.position = Vector3.SmoothDamp(transform.position, targetPlayer.transform.position,
                ref refVelocity, 0.5f);
    }

    private void TargetPlayerCollection(float distanceToTarget)
    {
        if (distanceToTarget <= 2f)
        {
            AudioManager.Instance.PlayOneShotSound("Collect_Fractional_Priralix", 1f);
            PacketManager.sendFractionalCryptoCollection(0, (int) dropType);
            Client.Instance.DroppedCryptoInInstance.Remove(this);
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// These values are cast to int and sent in the collection packet, so renumbering them changes
    /// what is sent.
    /// </summary>
    public enum DropType
    {
        PRIRALIX = 0,
        DOGE = 1,
        CORE = 2,
        FLARE = 3,
        HORDE = 4,
        NERO = 5,
        WAX = 6,
        HAROLD = 7
    }
}
