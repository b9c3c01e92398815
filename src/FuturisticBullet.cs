/*
 * Bullet that keeps the base hit flow but spawns FuturisticHitEffect on non-enemy surfaces, 0.25
 * units off along the contact normal, with decal handling from HitEffectShadows, then returns to
 * the pool.
 */
using UnityEngine;

public class FuturisticBullet : ProjectileBase
{
    protected override void OnHitEntity(Collision col)
    {
        HitEffect(col);
    }

    private void HitEffect(Collision col)
    {
        if (col.gameObject.layer != LayerMask.NameToLayer(ENEMY_TAG))
        {
            Vector3 normal = col.GetContact(0).normal;
            Vector3 position = col.GetContact(0).point + normal * 0.25f;
            GameObject hitEffect = NetworkPooler.Instance.PooledPlayEffect("FuturisticHitEffect", position, Quaternion.identity, 4.0f);
            hitEffect.transform.up = normal;

            HitEffectShadows(hitEffect);
        }

        PooledDestroy();
    }
}
