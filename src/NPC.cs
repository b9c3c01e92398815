/*
 * Drives one networked NPC. Server updates set a target position, facing and health, and each
 * physics step eases the transform toward that target and pins it to the terrain through
 * NPCAssistant. When bit 0 of flags is set, LocalNPC handles movement instead, and server updates
 * only refresh lastUpdate. Awake gathers the child references and hands the head transform to the
 * health bar. An NPC that has had no server update for over 7 seconds removes itself through
 * NPCManager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NPC : MonoBehaviour
{
    public float damping = 10.0f;
    private int id;
    public int flags;
        public Vector3 targetPosition;
    public float lastUpdate;
    public bool forcePositionUpdate;
    public int hitPoints;
    public List<Collider> npcColliders = new List<Collider>();
    /// <summary>
    /// Taken from the Client object rather than NPCManager.Instance, so NPCManager has to sit on
    /// that object.
    /// </summary>
    private NPCManager entityManager;

    //GameObject projectileorigin is a reference that we need
    public GameObject projectileOrigin;

    //the reference to ANIMATOR to animate the npc
    [NonSerialized]public Animator animator;
    [NonSerialized] public int type;
    [NonSerialized]public bool isDead;
    public Vector3 previousPosition;
    
    public event Action OnDead;
    
    [SerializeField] public Transform headTransform;
    [SerializeField] public SkinnedMeshRenderer skinnedMesh;
    [SerializeField] public SkinnedMeshToMesh sampleMesh;
    [SerializeField] public NPCWeaponRandomizer weaponRandomizer;
    [SerializeField] public NPCHealthBar healthBarComponent;

    /// <summary>
    /// Speed factor from the server, multiplied by Time.deltaTime during interpolation; a value of
    /// -1 is never stored here because it means "snap".
    /// </summary>
    public int deltaMultiplier;
    private float lastDistanceCheck;
    
    private void Awake()
    {
        // Created in Awake so getNA works right after Instantiate, where NPCManager.CreateEntity
        // calls BindEntityToTerrain at once.
        npcAssistant = new NPCAssistant(this);
        entityManager = Client.Instance.gameObject.GetComponent<NPCManager>();
        
        // find all components that we need via foreach loop
        foreach (Transform child in GetComponentsInChildren<Transform>())
        {
            // GetComponentsInChildren includes this object's own transform; if several children
            // match a check, the last one visited wins.
            if (child.name == "projectileOrigin")
            {
                projectileOrigin = child.gameObject;
            }

            if (child.CompareTag("Head"))
            {
                headTransform = child;
            }  
        
            if (child.TryGetComponent<SkinnedMeshRenderer>(out var skin))
            {
                skinnedMesh = skin;
            }

            if (child.TryGetComponent<Collider>(out var collider))
            {
                npcColliders.Add(collider);
            }
        }
        
        weaponRandomizer = GetComponent<NPCWeaponRandomizer>();
        sampleMesh = GetComponent<SkinnedMeshToMesh>();
        healthBarComponent = GetComponent<NPCHealthBar>();
        // Must be set here, before NPCHealthBar.Start places the bar using HeadTransform.
        healthBarComponent.HeadTransform = headTransform;
    }

    public void Dead()
    {
        OnDead?.Invoke();
    }

    private void Start()
    {
        // flags is assigned by CreateEntity after Instantiate but before Start runs, so this check
        // sees the server's flags.
        if (localPathfinding())
        {
            localNpc = new LocalNPC(this);
            localNpc.Start();
        }

        animator = GetComponent<Animator>();
        // Starting the target at the spawn point means the first interpolation step does not move
        // the NPC.
        targetPosition = transform.position;
        previousPosition = transform.position;
        lastUpdate = Time.time;
        forcePositionUpdate = false;
    }

    private void Update()
    {
        // Example: a last update at t=10 gets the NPC removed on the first frame after t=17.
        if (Time.time - lastUpdate > 7)
        {
            entityManager.RemoveNPC(this);
            return;
        }

        // snap to the target position when forced
        if (forcePositionUpdate)
        {
            // InterpolateEntity also snaps when this flag is set; whichever runs first clears it.
            transform.position = targetPosition;
            forcePositionUpdate = false;
            return;
        }
    }

    private void FixedUpdate()
    {
        // exit early
        if (localPathfinding())
        {
            // The local path skips both the death check and interpolation.
            localNpc.FixedUpdate();
            return;
        }
        
        if (isDead)
            return;
        
        getNA().InterpolateEntity();
        getNA().BindEntityToTerrain();
        showMesh();
    }
     
    public void processUpdateMessage(int id, float x, float z, int deltaMultiplier, float face, float normalizedHealth)
    {
            // Refreshed even for locally pathed NPCs, which keeps them from timing out.
            lastUpdate = Time.time;
            // im out, exit early
            if (localPathfinding())
                return;
            
            //force the position or store the movement speed
            if (deltaMultiplier == -1) // -1 forces the position.
                forcePositionUpdate = true;
            else
                this.deltaMultiplier = deltaMultiplier;
            
            
            // Shifts the point by half the NPC's tile size. Example: type 1 at x=10 targets x=11,
            // while any other type targets x=10.5.
            targetPosition = new Vector3(x + (getNA().getSize(type) / 2), transform.position.y,
                z + (getNA().getSize(type) / 2));
            // Facing is applied at once, not interpolated.
            transform.rotation = Quaternion.Euler(0, face, 0);
            
            //HEALTHBAR SCRIPT
            if (healthBarComponent.healthBar != null) // this is fairly bad.
                healthBarComponent.healthBar.SetHealth(normalizedHealth);
            
            //to make sure npc dies
            if (normalizedHealth <= 0)
            {
                Destroy(GetComponent<AudioSource>());
                isDead = true;
            }
    }

    public void PlayAnimation(string anim)
    {
        // Matches "death" case-insensitively.
        if (anim.ToLower().Equals("death"))
        {
            Destroy(GetComponent<AudioSource>());
            isDead = true;
            getNA().ToggleColliders(false);
            
            StartCoroutine(getNA().DeathFadePosition());

            StartCoroutine(getNA().WaitToSpawnDeathSoul());

            getNA().FadeHealthCanvas();
            OnDead?.Invoke();
        }
        // The animator stays null until Start runs, hence the null-conditional call.
        animator?.Play(anim);
    }
    
    public void showMesh()
    {
        if (Time.time - lastDistanceCheck < 3f)
            return;
        // Hides the skinned mesh when it is more than 80 units from the main player.
        if (Vector3.Distance(transform.position, Client.Instance.mainPlayer.transform.position) > 80f)
        {
            skinnedMesh.enabled = false;
            return;
        }
        skinnedMesh.enabled = true;
    }
    
    // getters and setters

    public int GetID()
    {
        return id;
    }

    public void SetID(int id)
    {
        this.id = id;
    }

    public void SetHitPoints(int hp)
    {
        hitPoints = hp;
    }

    public int GetHitPoints()
    {
        return hitPoints;
    }

    public NPCAssistant getNA()
    {
        return npcAssistant;
    }
    
    public bool localPathfinding()
    {
        // Bit 0 of flags switches the NPC to local pathfinding.
        return Misc.checkBit(flags, 0);
    }
    
    public Projectile InstantiateProjectile(Projectile projectile)
    {
        return Instantiate(projectile);
    }
    
    public NPCAssistant npcAssistant;
    public LocalNPC localNpc;
}
