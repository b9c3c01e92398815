/*
 * Base behaviour for pooled bullets: ApplyForce launches and orients the body and calls the
 * OnForce hook, and a collision routes to the virtual OnHitEntity. By default that spawns a
 * surface hit effect for non-enemy layers and returns the object to its pool. Passing through
 * water plays a splash, and OnDisable resets the transform and motion so a pooled instance starts
 * still.
 */
using UnityEngine;
using UnityEngine.VFX;

public class ProjectileBase : MonoBehaviour
{
    [SerializeField] private float thrust = 10;
    protected Rigidbody rb;
    private TrailRenderer bulletTracer;

    protected const string DECAL_COUNT    = "DecalCount";
    protected const string WATER_IMPACT   = "Water_Impact";
    protected const string HIT_EFFECT     = "HitEffect";
    protected const string ENEMY_TAG      = "Enemy";
    protected const string WATER_SPLASH   = "Bullet_Water_Splash";

    private void Awake()
    {
        rb = GetComponent<Rigidbody>();
        bulletTracer = GetComponent<TrailRenderer>();
    }

    private void Start()
    {
        if (bulletTracer != null)
            bulletTracer.Clear();

        // Continuous detection keeps fast bullets from passing through thin colliders between
        // physics steps.
        rb.collisionDetectionMode = CollisionDetectionMode.Continuous;
        rb.useGravity             = false;
    }

    private void OnDisable()
    {
        transform.rotation  = Quaternion.identity;
        transform.position  = Vector3.zero;

        if (bulletTracer != null)
            bulletTracer.Clear();

        if (rb)
        {
            rb.velocity = Vector3.zero;
            rb.angularVelocity = Vector3.zero;
            // Zeroed and put to sleep so a reused instance doesn't carry its last velocity.
            rb.Sleep();
        }
    }

    public void ApplyForce(Vector3 direction)
    {
        rb.AddForce(direction * thrust, ForceMode.Impulse);

        transform.rotation = Quaternion.LookRotation(direction);
        OnForce();
    }

    protected virtual void OnForce() { }

    protected virtual void OnHitEntity(Collision col) 
    {
        // The Enemy name is used as a layer name here; enemy hits get no surface effect but still
        // return to the pool.
        if (col.gameObject.layer != LayerMask.NameToLayer(ENEMY_TAG))
        {
            Vector3 normal      = col.GetContact(0).normal;
            // Offset 0.25 units off the surface along the normal, and the effect's up axis is then
            // aligned with that normal.
            Vector3 position    = col.GetContact(0).point + normal * 0.25f;
            GameObject hitEffect= NetworkPooler.Instance.PooledPlayEffect(HIT_EFFECT, position, Quaternion.identity, 4.0f);
            hitEffect.transform.up = normal;

            HitEffectShadows(hitEffect);
        }

        PooledDestroy();
    }

    protected void HitEffectShadows(GameObject hitEffect)
    {
        VisualEffect visualEffect = hitEffect.GetComponent<VisualEffect>();
        // Generate decal.
        visualEffect.SetInt(DECAL_COUNT, 1);

        // At or below Client.WATER_HEIGHT the decal count is set back to 0, so no decal forms
        // there.
        if (hitEffect.transform.position.y <= Client.WATER_HEIGHT)
        {
            visualEffect.SetInt(DECAL_COUNT, 0);
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Water") == true)
        {
            float pitch      = UnityEngine.Random.Range(0.85f, 1.5f);
            Vector3 closest  = other.ClosestPoint(transform.position);

            AudioManager.Instance.playSound3D(WATER_SPLASH, closest, pitch);
            NetworkPooler.Instance.PooledPlayEffect(WATER_IMPACT, closest, Quaternion.identity, 2.5f);
        }
    }

    protected virtual void PooledDestroy()
    {
        // Pools are keyed by base name, so the instance name is reduced to it first.
        string baseName = NetworkPooler.GetBaseName(transform.name);
        NetworkPooler.Instance.PooledDestroy(baseName, this.gameObject);
    }

    private void OnCollisionEnter(Collision col)
    {
        OnHitEntity(col);
    }
}
