// Stand-in for Unity's UnityEngine.Rigidbody, ForceMode and CollisionDetectionMode (plain, for running the game's scripts
// outside the engine). A body that is awake and not kinematic moves its transform by its velocity each frame (with gravity
// when useGravity) and stops on the ground under it, as a CharacterController stands (a terrain's height, or a solid collider's
// top within a step); when that brings its collider into another collider's box, the scripts on both objects get OnTriggerEnter (either
// is a trigger) or OnCollisionEnter, and OnTriggerExit on leaving.
using System;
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
        private HashSet<Collider> touching = new HashSet<Collider>();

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

        /// <summary>
        /// The velocity changes at once, even on a kinematic body. In Unity the change comes at the
        /// next physics step, and a kinematic body ignores forces.
        /// </summary>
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

        /// <summary>
        /// A body sleeps only when this is called and wakes only through AddForce, while Unity also
        /// puts bodies to sleep on its own once they settle.
        /// </summary>
        public void Sleep() => sleeping = true;

        public bool IsSleeping() => sleeping;

        private static void Step(float dt)
        {
            foreach (var rb in MiscRegistry.Live(all))
            {
                if (rb.isKinematic || rb.sleeping || dt <= 0f) continue;
                if (rb.useGravity) rb.velocity += Physics.gravity * dt;
                var before = rb.transform.position;
                var p = before + rb.velocity * dt;
                float ground = CharacterController.Ground(p, before.y + CharacterController.StepHeight, rb.transform.root);
                if (p.y <= ground)
                {
                    p.y = ground;
                    rb.velocity = Vector3.zero;
                }
                rb.transform.position = p;
                rb.Touch();
            }
        }

        private void Touch()
        {
            var own = GetComponent<Collider>();
            if (own == null || !own.enabled) return;
            Bounds a = own.bounds, b;
            var now = new HashSet<Collider>();
            foreach (var other in Collider.LiveColliders())
                if (other.GetComponentInParent<Rigidbody>() != this && Math.Abs((b = other.bounds).center.x - a.center.x) < a.extents.x + b.extents.x &&
                    Math.Abs(b.center.y - a.center.y) < a.extents.y + b.extents.y && Math.Abs(b.center.z - a.center.z) < a.extents.z + b.extents.z)
                    now.Add(other);
            foreach (var other in now)
                if (!touching.Contains(other)) Contact(own, other, true);
            foreach (var other in touching)
                if (!now.Contains(other) && other != null) Contact(own, other, false);
            touching = now;
        }

        private static void Contact(Collider own, Collider other, bool enter)
        {
            bool trigger = own.isTrigger || other.isTrigger;
            if (!trigger && !enter) return;
            string message = trigger ? (enter ? "OnTriggerEnter" : "OnTriggerExit") : "OnCollisionEnter";
            var point = other.ClosestPoint(own.transform.position);
            var normal = (own.transform.position - point).normalized;
            Send(own, message, trigger ? other : new Collision(other, new ContactPoint(point, normal, own, other)));
            Send(other, message, trigger ? own : new Collision(own, new ContactPoint(point, -normal, other, own)));
        }

        /// <summary>
        /// Handlers are matched by exact parameter type, so an OnCollisionEnter declared with no
        /// parameter is never called here, though Unity calls it.
        /// </summary>
        private static void Send(Component target, string message, object arg)
        {
            foreach (var script in target.GetComponents<MonoBehaviour>())
                script.GetType().GetMethod(message, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public |
                    System.Reflection.BindingFlags.NonPublic, null, new[] { arg.GetType() }, null)?.Invoke(script, new[] { arg });
        }
    }
}
