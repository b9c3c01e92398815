/*
 * Rocket shell that, on its first collision, shows floating damage numbers over each distinct NPC
 * within visualDamageRadius, then stops and is returned to its pool after a delay. hasHit and
 * hitNPCs are reset in OnEnable so a pooled rocket can show numbers again.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class RocketShell : ProjectileBase
{
    [SerializeField] private float visualDamageAmount= 1000.0f;
    [SerializeField] private float visualDamageRadius= 10.0f;
    [SerializeField] private LayerMask whatCanBeHitByRocket;

    private readonly float splitAmount              = 5.0f;
    private HashSet<NPC> hitNPCs                    = new HashSet<NPC>();
    private bool hasHit                             = false;

    private void OnEnable()
    {
        // A rocket taken again from the pool starts with no hit.
        hasHit = false;
        hitNPCs.Clear();
    }

    protected override void OnHitEntity(Collision col)
    {
        SpawnDamageVisuals(col);
        TimedPooledDestroy();
    }

    private void SpawnDamageVisuals(Collision col)
    {
        // Later collisions during the same flight skip the sphere check.
        if (hasHit == false)
        {
            Collider[] hitColliders = Physics.OverlapSphere(col.contacts[0].point, visualDamageRadius, whatCanBeHitByRocket);
            int i = 0;
            while (i < hitColliders.Length)
            {
                // An NPC with several colliders in range is counted once through hitNPCs.
                if (hitColliders[i].transform.root.TryGetComponent<NPC>(out NPC npc) && !hitNPCs.Contains(npc))
                {
                    hitNPCs.Add(npc);
                    SplitDamage(npc.getNA().GetHeadPosition());
                }
                i++;
            }
        }
        hasHit = true;
    }

    private void SplitDamage(Vector3 spawnPos)
    {
        // With the defaults, 1000 / 5 = 200, so five texts each show a random whole number from
        // 170 to 230 at the NPC's head.
        float averageDamage = visualDamageAmount / splitAmount;
        for (int i = 0; i < splitAmount; i++)
        {
            FloatingDamageText floatText = NetworkPooler.Instance.PooledInstantiate("FloatingDamageText", spawnPos, Quaternion.identity).GetComponent<FloatingDamageText>();
            floatText.MaxWaitTime = 3;          //increase for a longer effect
            floatText.GetText().color= Color.red;

            float shownDamage = UnityEngine.Random.Range(averageDamage - 30, averageDamage + 30);
            floatText.GetText().SetText(Mathf.RoundToInt(shownDamage).ToString());                                    //damage amount for visual effect
        }
    }

    private void TimedPooledDestroy()
    {
        rb.velocity         = Vector3.zero;
        rb.angularVelocity  = Vector3.zero;
        string baseName     = NetworkPooler.GetBaseName(transform.name);
        // Without a pool registered under the base name, the rocket is only stopped here.
        if (NetworkPooler.Instance.poolDictionary.ContainsKey(baseName))
        {
            NetworkPooler.Instance.PooledDestroy(baseName, this.gameObject, 5.0f);
        }
    }
}
