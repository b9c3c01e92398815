// Stand-in for Unity's UnityEngine.Rigidbody, ForceMode and CollisionDetectionMode (plain, for running the game's scripts
// outside the engine). A body that is awake and not kinematic moves its transform by its velocity each frame (with gravity
// when useGravity); it does not collide.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Acceleration = 5,
        Impulse = 1,
        VelocityChange = 2
    }

    public enum CollisionDetectionMode
    {
        Discrete = 0,
        Continuous = 1,
        ContinuousDynamic = 2,
        ContinuousSpeculative = 3
    }

    public class Rigidbody : Component
    {
        private static readonly List<Rigidbody> all = new List<Rigidbody>();
        private static bool ticking;

        private bool sleeping;

        public Rigidbody()
        {
            all.Add(this);
            if (!ticking)
            {
                ticking = true;
                MiscRegistry.AddTicker(Step);
            }
        }

        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public float mass { get; set; } = 1f;
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public CollisionDetectionMode collisionDetectionMode { get; set; }

        public void AddForce(Vector3 force) => AddForce(force, ForceMode.Force);

        public void AddForce(Vector3 force, ForceMode mode)
        {
            float m = mass > 0f ? mass : 1f;
            switch (mode)
            {
                case ForceMode.Force: velocity += force / m * Time.fixedDeltaTime; break;
                case ForceMode.Acceleration: velocity += force * Time.fixedDeltaTime; break;
                case ForceMode.Impulse: velocity += force / m; break;
                case ForceMode.VelocityChange: velocity += force; break;
            }
            sleeping = false;
        }

        public void Sleep() => sleeping = true;

        public bool IsSleeping() => sleeping;

        private static void Step(float dt)
        {
            foreach (var rb in MiscRegistry.Live(all))
            {
                if (rb.isKinematic || rb.sleeping || dt <= 0f) continue;
                if (rb.useGravity) rb.velocity += Physics.gravity * dt;
                rb.transform.position += rb.velocity * dt;
            }
        }
    }
}
