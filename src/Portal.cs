/*
 * Teleports a Player-tagged collider that enters the trigger to the target object's position. This
 * works only while the game instance type chosen in the UI is one of this portal's listed types.
 * Awake subscribes to the UI's selection event, which toggles both the visible instance object and
 * the internal active flag. An inspector button performs the same teleport on demand.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using NaughtyAttributes;

public class Portal : MonoBehaviour
{
    [SerializeField] private List<GameInstanceType> types = new List<GameInstanceType>
        { GameInstanceType.Base, GameInstanceType.Duo, GameInstanceType.Squad, GameInstanceType.Zombie, };

    private bool _active;

    [SerializeField] private GameObject to;
    [SerializeField] public GameObject instance;

    private void Awake()
    {
        // UIManager.Instance must already exist when this Awake runs.
        UIManager.Instance.OnGameInstancePress += OnGameInstancePress;
    }

    private void OnGameInstancePress()
    {
        if (types.Contains(UIManager.Instance.GameInstanceType))
        {
            instance.SetActive(true);
            _active = true;
            return;
        }

        instance.SetActive(false);
        _active = false;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (_active == false)
        {
            return;
        }
        
        if (other.gameObject.CompareTag("Player"))
        {
            Player player = other.gameObject.GetComponent<Player>();
            Vector3 pos = to.transform.position;
            player.transform.position = pos;
            // Gives the new position to the player entity as well as moving the transform.
            player.PlayerEntity.SetLastPositionAfterTeleportation(pos);
        }
    }

    [Button("TP")]
    public void TP()
    {
        Player player = Player.Instance;
        var pos = to.transform.position;
        player.transform.position = pos;
        player.PlayerEntity.SetLastPositionAfterTeleportation(pos);
    }
}
