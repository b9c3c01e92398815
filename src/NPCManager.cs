using System.Collections.Generic;
using UnityEngine;

public class NPCManager : MonoBehaviour
{
    /// <summary>
    /// Last Awake wins; NPC.Awake reads the component from Client instead.
    /// </summary>
    public static NPCManager Instance { get; private set;}

    // List holding references to all NPC
    private List<NPC> npcs;

    // Called before the first frame
    private void Awake()
    {
        Instance = this;
    }
    
    private void Start()
    {
        // instantiated list of NPCs controlled by this client
        npcs = new List<NPC>();
    }

    // Processes received update about NPC
    public void processEntityUpdate(
        int entityId, 
        int flags, 
        int npcType, 
        float x, 
        float z, 
        int deltaMultiplier, 
        float face, 
        float normalizedHealth)
    {
        bool entityExists = false;
        // Linear search by ID; an ID not yet known creates a new NPC.
        foreach (NPC n in npcs)
        {
            if (n.GetID() == entityId)
            {
                entityExists = true;
                n.processUpdateMessage(entityId, x, z, deltaMultiplier, face, normalizedHealth);
                return;
            }
        }
        // NPC does not exist yet in this world.
        if (!entityExists)
            CreateEntity(entityId, npcType, flags, x, z);
    }
    
    // for changing between maps
    public void DestroyAllLocalPlayersNPCs()
    {
        // Iterates backwards and skips entries already destroyed by Unity.
        for (int i = npcs.Count - 1; i >= 0; i--)
        {
            if (npcs[i] != null)
                Destroy(npcs[i].gameObject);
        }
        npcs.Clear();
    }

    // Given update packet, sets visual data for a newly created NPC
    public void InitializeNpc(int entityId, int weaponId, float moveSpeed, float scale, float h, float s, float v)
    {
        foreach (NPC n in npcs)
        {
            if (n.GetID() == entityId)
            {
                n.getNA().InitializeVisuals(weaponId, scale, h, s, v);
                // Only locally pathed NPCs take moveSpeed; server-driven ones move by
                // deltaMultiplier.
                if (n.localNpc != null) // if you are doing local pathfinding
                {
                    n.localNpc.setMoveSpeed(moveSpeed);
                }
                return;
            }
        }
    }

    // Initializes projectile data from projectile packet
    public void ProcessProjectileUpdate(int entityId, int targetPlayerId, string projectile)
    {
        // Does not stop at the first match, so every NPC with this ID fires.
        foreach (NPC n in npcs)
        {
            if (n.GetID() == entityId)
            {
                n.getNA().FireProjectile(targetPlayerId, projectile);
            }
        }
    }

    // Sets animation of a specified NPC
    public void AnimationUpdate(int npcId, string anim)
    {
        foreach (NPC n in npcs)
        {
            if (n.GetID() == npcId)
            {
                n.PlayAnimation(anim);
                return;
            }
        }
    }

    // Instantiate instance of NPC
    private void CreateEntity(int id, int type, int flags, float x, float z)
    {
        // instantiate the object
        NPC newEntity = Instantiate(OnDemandLoader.Load<NPC>("Prefabs/NPCs/" + type), new Vector3(x, 100, z), Quaternion.identity);
        newEntity.getNA().BindEntityToTerrain();

        // set barebones data
        newEntity.SetID(id);
        newEntity.type = type;
    
        // Give it a name
        newEntity.name = "Entity_" + id;
        newEntity.flags = flags;
        
        // Keep track of it
        npcs.Add(newEntity);
    }

    // Destroys NPC and removes it from list
    public void RemoveNPC(NPC npc)
    {
        // Removed from the list before destroying so lookups never return a destroyed NPC.
        npcs.Remove(npc);
        Destroy(npc.gameObject);
    }
    
    public void RemoveNPCWithID(int uuid)
    {
        NPC n = GetNPC(uuid);
        if (n != null)
            RemoveNPC(n);
    }
    
    // Utility function
    public NPC GetNPC(int uuid)
    {
        foreach (NPC npc in npcs)
        {
            if (npc.GetID() == uuid)
            {
                return npc;
            }
        }
        return null;
    }
}
