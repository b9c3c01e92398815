/*
 * Projectile that plays a pooled hit effect on impact and then returns itself through
 * PooledDestroy. OnForce does nothing, and the TrailDraw coroutine only waits one frame.
 */
using System.Collections;
using UnityEngine;

namespace Weapons.Projectiles
{
    public class RainbowBullet : ProjectileBase
    {
        protected override void OnHitEntity(Collision col)
        {
            HitEffect(col);
        }
        
        protected override void OnForce()
        {
        }

        public IEnumerator TrailDraw()
        {
            yield return null;
        }

        private void HitEffect(Collision col)
        {
            // Objects on the layer named by ENEMY_TAG get no hit effect.
            if (col.gameObject.layer != LayerMask.NameToLayer(ENEMY_TAG))
            {
                var normal = col.GetContact(0).normal;
                // Places the effect 0.25 units out along the first contact's normal.
                var position = col.GetContact(0).point + normal * 0.25f;

                var hitEffect = NetworkPooler.Instance.PooledPlayEffect("FuturisticHitEffect", position,
                    Quaternion.identity, 4f);
                // Turns the effect so its up axis follows the surface normal.
                hitEffect.transform.up = normal;
                HitEffectShadows(hitEffect);
            }

            // Runs whether or not an effect was played.
            PooledDestroy();
        }
    }
}
