using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Util;
using System;

/// <summary>
/// This class is responsible for creating players based on the update messages.
/// It checks whether there is a player with the matching ID in the already defined players and if it can not find one it
/// Creates a prefab for us.
/// </summary>
public class PlayerManager : MonoBehaviour
{
    List<PlayerEntity> players;

    public static PlayerManager Instance { get; private set; }

    private Dictionary<string,PlayerEntity> VoiceIDDict = new Dictionary<string,PlayerEntity>();

    private void Awake()
    {
        // If more than one manager awakens, the last one becomes the instance.
        Instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        players = new List<PlayerEntity>();
    }

    public Dictionary<string,PlayerEntity> GetVoiceIDDictionary()
    {
        return VoiceIDDict;
    }

    /// <summary>
    /// Handles an update for a player.
    /// </summary>
    /// <param name="entityId">ID of entity.</param>
    /// <param name="x">The x axis value of position.</param>
    /// <param name="y">The y axis value of position.</param>
    /// <param name="z">The z axis value of position.</param>
    /// <param name="rotationY">Rotation in degrees.</param>
    /// <param name="lookAngle">Camera angle in degrees.</param>
    /// <param name="hitPoints">Amount of health left.</param>
    /// <param name="name">Name displayed above player.</param>
    /// <param name="animX">X output value from BlendTreeAnmationController</param>
    /// <param name="animZ">Z output value from BlendTreeAnimatorController</param>
    /// <param name="magnitude">Magnitude between animX and animZ</param>
    /// <param name="flags">Special actions encoded as bits in a byte.</param>
    /// <param name="forceAnim">Animations that can not be calculated.</param>
    public void ProcessUpdate(int entityId, float x, float y, float z, float rotationY, float lookAngle, int hitPoints, string name, float animX, float animZ, float magnitude, int flags, string forceAnim, string voiceID)
    {
        // Check if update is for the current player.
        if (entityId == Player.Instance.GetID())
        {
            // Only the local player's name is capitalised here. Other players' names are passed on
            // as received.
            name = Misc.uppercaseFirst(name);

            // Proccess update fro current player.
            Player.Instance.ProcessEntityUpdate(entityId, x, y, z, hitPoints, name, rotationY);
        }
        else
        // Is not the current player.
        {
            // Flag for indicating whether the player is already added.
            bool added = false;

            // Loop through all players.
            for (int i = 0; i < players.Count; i++)
            {
                if (players[i].GetID() == entityId)
                {
                    // Set flags to added.
                    added = true;

                    // Process player update.
                    players[i].ProcessUpdateMessage(entityId, x, y, z, rotationY,
                        lookAngle, name,
                        animX, animZ, magnitude, flags, forceAnim);

                    // The literal string "null" means no voice ID was sent. The first player to
                    // claim an ID keeps it, and later updates carrying the same ID are ignored.
                    if(voiceID != "null" && !VoiceIDDict.ContainsKey(voiceID))
                    {
                        players[i].SetVoiceID(voiceID);
                        VoiceIDDict.Add(voiceID, players[i]);

                    }


                    // IDs are expected to be unique, so the loop stops at the first match.
                    return;
                }
            }

            // Check if player has been added.
            if (!added)
            {
                // The first update from an unknown ID only spawns the avatar. Its position,
                // animation and voice ID are not applied until the next update for that ID reaches
                // the branch above.
                CreatePlayer(entityId, name, voiceID);
            }
        }
    }

    public void ProcessProjectileUpdate(int entityId, Vector3 direction, string projectile)
    {
        if (entityId == Player.Instance.GetID()) { return; }

        foreach (PlayerEntity player in players)
        {
            if (player.GetID() == entityId)
            {
                // The coroutine runs on this manager, not on the player, so it stops if this
                // component is disabled.
                StartCoroutine(player.processWeaponFire(direction, projectile));
            }
        }
    }

    /// <summary>
    /// Handles an appearence update for a player.
    /// </summary>
    /// <param name="entityId">Id of entity.</param>
    /// <param name="skinName">Name of required skin</param>
    /// <param name="weapon">Weapon index</param>
    public void ProcessAppearenceUpdate(int entityId, string skinName, int weapon)
    {
        Debugger.Logger("skinName from server: " + skinName);

        // The dictionary indexer throws KeyNotFoundException for a skin name the map does not
        // contain.
        skinName = CharacterPool.ServerToClientNameMap[skinName];

        Debugger.Logger("skinName re-worked: " + skinName);

        // Check if update is for the current player.
        if (entityId == Player.Instance.GetID())
        {
            var playerEntity = Player.Instance.PlayerEntity;
            var skinsParent = playerEntity.transform.Find("Skins");
            PlayableCharacterSkin requestedSkin = null;

            // A missing "Skins" child or skin name surfaces here as an exception. It is logged,
            // and the weapon is then left unchanged.
            try
            {
                requestedSkin = skinsParent.Find(skinName).GetComponent<PlayableCharacterSkin>();
                if (playerEntity.CurrentlyEquippedSkin != requestedSkin && requestedSkin != null)
                {
                    playerEntity.SetSkin(skinName);
                }

                Player.Instance.SetWeapon(weapon);

            }
            catch (Exception e)
            {
                Debugger.Logger(e.Message, Process.TrashHold);
            }

        }
        else
        {
            // Not the current player
            foreach (PlayerEntity player in players)
            {
                if (player.GetID() == entityId)
                {
                    // The other-player path has no try, so a missing child throws out of this
                    // method.
                    PlayableCharacterSkin requestedSkin = player.transform.Find("Skins").Find(skinName).GetComponent<PlayableCharacterSkin>();
                    if (player.CurrentlyEquippedSkin != requestedSkin)
                    {
                        player.SetSkin(skinName);
                    }

                    player.setWeapon(weapon);

                }
            }
        }
    }

    public bool TryGetPlayerFromVoiceID(string voiceID, out PlayerEntity playerEntity)
    {
        return VoiceIDDict.TryGetValue(voiceID, out playerEntity);
    }

    /// <summary>
    /// Creates a prefab of a player and adds it to the player list.
    /// </summary>
    /// <param name="id">Primary key for player.</param>
    /// <param name="name">Username.</param>
    private void CreatePlayer(int id, string name, string voiceID)
    {
        // The avatar spawns at the origin and takes its real position from later updates.
        PlayerEntity playerEntity = Instantiate(OnDemandLoader.Load<GameObject>("Prefabs/Player/Player"), Vector3.zero, Quaternion.identity).GetComponent<PlayerEntity>();
        playerEntity.SetID(id);
        playerEntity.name = "Player_" + name + "_" + id;
        players.Add(playerEntity);
    }

    public List<PlayerEntity> GetPlayerList()
    {
        // This is the live list, so callers that change it change the manager's state.
        return players;
    }

    public void RemovePlayer(PlayerEntity player)
    {
        // The voice mapping is removed before the object is destroyed, so voice lookups never
        // return a destroyed entity.
        VoiceIDDict.Remove(player.GetVoiceID());
        players.Remove(player);
        Destroy(player.gameObject);
    }

    public void RemovePlayerWithID(int uuid)
    {
        PlayerEntity player = GetPlayer(uuid);
        if (player != null)
        {
            RemovePlayer(player);
        }
    }

    public PlayerEntity GetPlayer (int uuid) {
        // The local player is never in the list, so its entity comes from Player instead.
        if (uuid == Client.Instance.playerId) {
            return Player.Instance.PlayerEntity;
        } else {
            foreach (PlayerEntity player in players) {
                if (player.GetID () == uuid) {
                    return player;
                }
            }
        }
        return null;
    }
}
