using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class NPCAssistant
{
    private NPC n;
    public NPCAssistant(NPC n)
    {
        this.n = n;
    }
    
    // Fires a projectile at the specified player
    public void FireProjectile(int targetPlayerId, string projectile)
    {
        if (projectile is null)
            return;
        
        // quit if there is no projectile origin
        if (n.projectileOrigin == null) return;

        // quit if i cant find the mage in the world
        if (PlayerManager.Instance.GetPlayer(targetPlayerId) == null) return;
        
        // Calculates trajectory based on the targets position and the position of the Entity.
        Vector3 trajectory = PlayerManager.Instance.GetPlayer(targetPlayerId).gameObject.transform.position
                             + new Vector3(Random.Range(-2f, 2f), Random.Range(-0.6f, -0.2f), Random.Range(-2f, 2f))
                             - n.gameObject.transform.position;
        trajectory.Normalize();
        
        // load projectile
        Projectile projectilePrefab = OnDemandLoader.Load<Projectile>("projectiles/" + projectile);

        // create and fire projectile
        if (projectilePrefab != null)
        {
            Projectile p = n.InstantiateProjectile(projectilePrefab);
            // Instantiate returns the clone or throws, so p is always set here.
            p.name = projectile;
            if (p != null)
            {
                p.transform.position = n.projectileOrigin.transform.position;
                p.transform.rotation = n.projectileOrigin.transform.rotation;
                p.ApplyForce(trajectory, 1f);
                return;
            }
        }
    }

    // Gets size by id instead of state. Prevents client from viewer out when not all packets are sent concurrently
    // Prevents up to 1 row of invisible tiles from appearing
    public float getSize(int npcType)
    {
        // Footprint in tiles: type 1 is 2 wide, all others are 1.
        switch (npcType)
        {
            case 1:
                return 2;
            default:
                return 1;
        }
    }
    // Gets entities head position
    public Vector3 GetHeadPosition()
    {
        return n.headTransform.position;
    }
    

    // Sets movement speed on the animator Component
    public void AnimationMovement(float moveSpeed)
    {
        n.animator.SetFloat("Speed", moveSpeed);
    }
    
    // Interpolates the position smoothly
    public void InterpolateEntity()
    {
        // Interpolate Position
        float distanceToTravel = Vector3.Distance(n.transform.position, n.targetPosition);
        // Speed factor per frame; -1 (the forced position flag value) is never stored here.
        float deltaTime = n.deltaMultiplier * Time.deltaTime;
        // Jumps of 10 units or more snap at once instead of sliding across the map.
        if (distanceToTravel >= 10 || n.forcePositionUpdate) // quick update if the npc NPC is trying to go out of bounds(out of viewing scope), skip interpolation
        {
            n.transform.position = n.targetPosition;
            n.forcePositionUpdate = false;
        }
        else if (distanceToTravel > 0)
        {
            // Step is distance times the factor, an exponential ease: at 2 units, factor 5 and
            // 0.02 s it moves 0.2.
            n.transform.position = Vector3.MoveTowards(n.transform.position, n.targetPosition, distanceToTravel * deltaTime);
        }
        // if we are close to the target pos, we move slower, otherwise we're FAST.
        AnimationMovement(deltaTime);

        n.previousPosition = n.transform.position;
    }

    // Binds the entity to the terrain
    public void BindEntityToTerrain()
    {
        // Needs a terrain under the NPC; y is replaced by the sampled height.
        float positionY = Misc.GetClosestCurrentTerrain(n.transform.position).SampleHeight(n.transform.position);
        Vector3 newPosition = n.transform.position;
        newPosition.y = positionY;
        n.transform.position = newPosition;
    }

    public void ToggleColliders(bool isEnabled)
    {
        foreach (Collider col in n.npcColliders)
        {
            col.enabled = isEnabled;
        }
    }

    // Sets weapon material and mesh
    public void InitializeVisuals(int weaponId, float scale, float h, float s, float v)
    {
        if (n.weaponRandomizer != null)
            n.weaponRandomizer.SetWeapon(weaponId);
        n.transform.localScale = new Vector3(scale, scale, scale);
        // Accessing material makes a per-instance copy, so the tint affects only this NPC.
        n.skinnedMesh.material.color = Color.HSVToRGB(h, s, v);
    }
    
    public void FadeHealthCanvas()
    {
        n.healthBarComponent.healthBar.SetHealth(0);
        n.healthBarComponent.healthBar.GetCanvasGroup().DOFade(0, 1f);
    }

    public IEnumerator WaitToSpawnDeathSoul()
    {
        yield return new WaitForSeconds(1.75f);
        // Delay matches the death animation before the soul effect appears.
        NetworkPooler.Instance.PooledPlayEffect("Death_Soul", n.transform.position, n.transform.rotation, 5f);
    }
    
    public IEnumerator DeathFadePosition()
    {
        yield return new WaitForSeconds(5f);
        var newPos = n.transform.position;
        // The -= updates newPos.y and its result (1.5 below) is the tween target after 5 s.
        float changedPos = newPos.y -= 1.5f;
        n.transform.DOMoveY(changedPos, 2f).SetEase(Ease.OutQuad);
    }

}
