// Stand-in for Unity's UnityEngine colliders, CharacterController, Collision, ContactPoint and ControllerColliderHit (plain, for
// running the game's scripts outside the engine). Every collider on an active scene object is seen by Physics queries;
// place one by adding it to a GameObject (e.g. AddComponent<BoxCollider>(), then set size/center and the object's layer).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        private static readonly List<Collider> all = new List<Collider>();

        private bool m_Enabled = true;
        private bool m_IsTrigger;

        public Collider()
        {
            all.Add(this);
        }

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public bool isTrigger { get => m_IsTrigger; set => m_IsTrigger = value; }

        /// <summary>World-space box around the collider.</summary>
        public Bounds bounds => TryGetShape(out var s) ? s.bounds : new Bounds(attachedTo != null ? transform.position : Vector3.zero, Vector3.zero);

        public Vector3 ClosestPoint(Vector3 position) => TryGetShape(out var s) ? s.ClosestPoint(position) : position;

        internal static List<Collider> LiveColliders()
        {
            var live = MiscRegistry.Live(all);
            live.RemoveAll(c => !c.m_Enabled);
            return live;
        }

        internal virtual bool TryGetShape(out ColliderShape shape)
        {
            shape = default;
            return false;
        }

        internal static Vector3 AbsScale(Transform t)
        {
            var s = t.lossyScale;
            return new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
        }

        /// <summary>World half-sizes of a box with local half-sizes e after the object's rotation and scale.</summary>
        internal static Vector3 WorldExtents(Transform t, Vector3 e)
        {
            e = Vector3.Scale(e, AbsScale(t));
            var q = t.rotation;
            var ax = q * new Vector3(e.x, 0f, 0f);
            var ay = q * new Vector3(0f, e.y, 0f);
            var az = q * new Vector3(0f, 0f, e.z);
            return new Vector3(
                Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x),
                Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y),
                Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
        }

        internal static ColliderShape Box(Transform t, Vector3 center, Vector3 halfSize) =>
            new ColliderShape { sphere = false, center = t.TransformPoint(center), extents = WorldExtents(t, halfSize) };

        internal static ColliderShape Capsule(Transform t, Vector3 center, float radius, float height, int direction)
        {
            var half = new Vector3(radius, radius, radius);
            half[Mathf.Clamp(direction, 0, 2)] = Math.Max(height * 0.5f, radius);
            return Box(t, center, half);
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;

        internal override bool TryGetShape(out ColliderShape shape)
        {
            shape = Box(transform, center, size * 0.5f);
            return true;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public float radius { get; set; } = 0.5f;

        internal override bool TryGetShape(out ColliderShape shape)
        {
            var s = AbsScale(transform);
            shape = new ColliderShape
            {
                sphere = true,
                center = transform.TransformPoint(center),
                radius = radius * Math.Max(s.x, Math.Max(s.y, s.z))
            };
            return true;
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        /// <summary>Axis of the capsule: 0 = X, 1 = Y, 2 = Z.</summary>
        public int direction { get; set; } = 1;

        internal override bool TryGetShape(out ColliderShape shape)
        {
            shape = Capsule(transform, center, radius, height, direction);
            return true;
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }

        /// <summary>The box around the mesh, or a unit box when no mesh is set.</summary>
        internal override bool TryGetShape(out ColliderShape shape)
        {
            var mesh = sharedMesh;
            if (mesh != null && mesh.vertexCount > 0)
            {
                var b = mesh.bounds;
                shape = Box(transform, b.center, b.extents);
            }
            else shape = Box(transform, Vector3.zero, Vector3.one * 0.5f);
            return true;
        }
    }

    [Flags]
    public enum CollisionFlags
    {
        None = 0,
        Sides = 1,
        Above = 2,
        Below = 4
    }

    /// <summary>Moves its transform by the motion given; it stands on the ground under it: the height of a terrain there, or the
    /// top of another solid collider that is at most a step above its feet (the object is kept on or above it).</summary>
    public class CharacterController : Collider
    {
        internal const float StepHeight = 0.3f;

        public Vector3 center { get; set; } = Vector3.zero;
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;

        public bool isGrounded { get; private set; }
        public Vector3 velocity { get; private set; }
        public CollisionFlags collisionFlags { get; private set; }

        public CollisionFlags Move(Vector3 motion)
        {
            var before = transform.position;
            var p = before + motion;
            var flags = CollisionFlags.None;
            float ground = Ground(p, before.y + StepHeight, transform.root);
            if (p.y <= ground)
            {
                p.y = ground;
                flags |= CollisionFlags.Below;
            }
            transform.position = p;
            // Moving into or out of a trigger's box sends OnTriggerEnter/OnTriggerExit to the scripts on both objects, as the
            // physics step would.
            foreach (var trigger in Object.FindObjectsOfType<Collider>())
            {
                bool inside = trigger.bounds.Contains(p);
                if (!trigger.isTrigger || !trigger.enabled || trigger == this || inside == trigger.bounds.Contains(before)) continue;
                SendTrigger(trigger, inside ? "OnTriggerEnter" : "OnTriggerExit", this);
                SendTrigger(this, inside ? "OnTriggerEnter" : "OnTriggerExit", trigger);
            }
            isGrounded = (flags & CollisionFlags.Below) != 0;
            float dt = Time.deltaTime;
            velocity = dt > 0f ? (p - before) / dt : Vector3.zero;
            collisionFlags = flags;
            return flags;
        }

        /// <summary>The highest ground under p: a terrain's height, or a collider's top no higher than reach, not under own (none: no ground).</summary>
        internal static float Ground(Vector3 p, float reach, Transform own)
        {
            float ground = float.NegativeInfinity;
            foreach (var terrain in Terrain.activeTerrains)
            {
                var origin = terrain.transform.position;
                var size = terrain.terrainData != null ? terrain.terrainData.size : Vector3.zero;
                if (p.x >= origin.x && p.x <= origin.x + size.x && p.z >= origin.z && p.z <= origin.z + size.z)
                    ground = Math.Max(ground, origin.y + terrain.SampleHeight(p));
            }
            foreach (var c in LiveColliders())
            {
                if (c.isTrigger || c.transform.root == own || !c.TryGetShape(out var shape)) continue;
                var b = shape.bounds;
                if (p.x >= b.min.x && p.x <= b.max.x && p.z >= b.min.z && p.z <= b.max.z && b.max.y <= reach) ground = Math.Max(ground, b.max.y);
            }
            return ground;
        }

        private static void SendTrigger(Component target, string message, Collider other)
        {
            foreach (var script in target.GetComponents<MonoBehaviour>())
                script.GetType().GetMethod(message, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public |
                    System.Reflection.BindingFlags.NonPublic)?.Invoke(script, new object[] { other });
        }

        internal override bool TryGetShape(out ColliderShape shape)
        {
            shape = Capsule(transform, center, radius, height, 1);
            return true;
        }
    }

    public class ControllerColliderHit
    {
        /// <summary>Host-facing: a hit of a controller against a collider (to pass to OnControllerColliderHit).</summary>
        public ControllerColliderHit(Collider collider, Vector3 point, Vector3 normal)
        {
            this.collider = collider;
            this.point = point;
            this.normal = normal;
        }

        public Collider collider { get; }
        public Vector3 point { get; }
        public Vector3 normal { get; }
        public GameObject gameObject => collider != null ? collider.gameObject : null;
    }

    public struct ContactPoint
    {
        internal Vector3 m_Point;
        internal Vector3 m_Normal;
        internal Collider m_This;
        internal Collider m_Other;

        /// <summary>Host-facing: a contact at a point with a surface normal.</summary>
        public ContactPoint(Vector3 point, Vector3 normal, Collider thisCollider = null, Collider otherCollider = null)
        {
            m_Point = point;
            m_Normal = normal;
            m_This = thisCollider;
            m_Other = otherCollider;
        }

        public Vector3 point => m_Point;
        public Vector3 normal => m_Normal;
        public Collider thisCollider => m_This;
        public Collider otherCollider => m_Other;
    }

    public class Collision
    {
        private readonly ContactPoint[] m_Contacts;

        /// <summary>Host-facing: a collision with the given collider at the given contacts (to pass to OnCollisionEnter).</summary>
        public Collision(Collider other, params ContactPoint[] contacts)
        {
            collider = other;
            m_Contacts = contacts ?? new ContactPoint[0];
        }

        public Collider collider { get; }
        public GameObject gameObject => collider != null ? collider.gameObject : null;
        public Transform transform => collider != null ? collider.transform : null;

        public int contactCount => m_Contacts.Length;
        public ContactPoint[] contacts => (ContactPoint[])m_Contacts.Clone();

        public ContactPoint GetContact(int index) => m_Contacts[index];
    }
}
