/*
 * Moves a rigidbody projectile with an optional spin and removes it after its lifetime or, if
 * configured, on impact. Only the main player's copy gets the launch impulse in Start and, for
 * grenades, reports the explosion over the network when its time runs out; other expired copies go
 * back to the Grenade pool.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(CapsuleCollider))]
public class Projectile : MonoBehaviour
{
    [Tooltip("The speed of the projectile in m/s")]
    public float thrust;

    [Tooltip("The length of time before this gameobject is destroyed")]
    float maximumLifeTime = 3.0f;
    [SerializeField] bool destroyOnImpact = true;

    bool isRotating = true;
    float destroyTime;

    [SerializeField] bool isGrenade;
    [HideInInspector] public bool ownedByMainPlayer;

    [SerializeField] bool useGravity;

    public bool rotatable;
    [SerializeField] float rotateSpeed;
    [HideInInspector] public Vector3 direction;

    Rigidbody rb;

    private void Awake()
    {
        rb = GetComponent<Rigidbody>();
    }

    private void OnEnable()
    {
        // A projectile taken again from the pool gets a new lifetime; Start runs only once.
        destroyTime = Time.time + maximumLifeTime;
    }

    void Start()
    {
        // Record the time at which this gameobject should be deleted
        destroyTime = Time.time + maximumLifeTime;
        rb.useGravity = useGravity;
        // With mass 0.1, an impulse of direction * thrust changes speed by ten times thrust for a
        // unit direction, e.g. thrust 3 gives 30 m/s.
        rb.mass = 0.1f;

        if (ownedByMainPlayer)
        {
            // Set the initial velocity of the gameobject
            rb.AddForce(direction * thrust, ForceMode.Impulse);
        }
    }

    // Applies a scaled impulse to the projectile
    public void ApplyForce(Vector3 direction, float thrustMultiplier)
    {
        rb.AddForce(direction * (thrust * thrustMultiplier), ForceMode.Impulse);
    }

    void OnTriggerEnter(Collider other)
    {
        // Any collider under a Player counts; the packet identifies this projectile by its
        // GameObject name.
        Player player = other.gameObject.GetComponentInParent<Player>();
        if (player != null)
        {
            Debug.Log("proj hit");
            PacketManager.sendProjectileHit(gameObject.name);
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        // Halt rotation
        if (rotatable == true)
            isRotating = false;

        // Impact removal uses Destroy, not the pool.
        if (destroyOnImpact == true)
            Destroy(this.gameObject);
    }

    void Update()
    {
        // Spins about local X at 90 * rotateSpeed degrees per second, e.g. rotateSpeed 2 gives 180
        // degrees per second, until a collision halts it.
        if (isRotating == true && rotatable == true)
            transform.Rotate(new Vector3(90, 0, 0) * rotateSpeed * Time.deltaTime, Space.Self);
        
        // If the current time was reached, delete this gameobject
        if (Time.time > destroyTime)
        {
            if (isGrenade == true && ownedByMainPlayer == true)
            {
                PacketManager.sendThrowableExplosion(this.transform.position.x, this.transform.position.y, this.transform.position.z);
                Destroy(this.gameObject);            
            }
            else
            {
                // Non-grenades and copies not owned by the main player both return to the Grenade
                // pool.
                NetworkPooler.Instance.PooledDestroy("Grenade", this.gameObject);
            }
        }
    }
}
