// Stand-in for Unity's UnityEngine.GeometryUtility and Gizmos (plain, for running the game's scripts outside the engine).
// Frustum planes come from the camera's position, rotation, field of view (or orthographic size), aspect and clip planes.
using System;

namespace UnityEngine
{
    public static class GeometryUtility
    {
        /// <summary>Six planes with normals pointing into the view: left, right, bottom, top, near, far.</summary>
        public static Plane[] CalculateFrustumPlanes(Camera camera)
        {
            var t = camera.transform;
            var pos = t.position;
            var rot = t.rotation;
            var forward = rot * Vector3.forward;
            var right = rot * Vector3.right;
            var up = rot * Vector3.up;
            float near = camera.nearClipPlane, far = camera.farClipPlane;
            var planes = new Plane[6];
            if (camera.orthographic)
            {
                float halfH = camera.orthographicSize, halfW = halfH * camera.aspect;
                planes[0] = new Plane(right, pos - right * halfW);
                planes[1] = new Plane(-right, pos + right * halfW);
                planes[2] = new Plane(up, pos - up * halfH);
                planes[3] = new Plane(-up, pos + up * halfH);
            }
            else
            {
                float tanV = (float)Math.Tan(camera.fieldOfView * 0.5f * Mathf.Deg2Rad);
                float tanH = tanV * camera.aspect;
                planes[0] = new Plane(rot * new Vector3(1f, 0f, tanH), pos);
                planes[1] = new Plane(rot * new Vector3(-1f, 0f, tanH), pos);
                planes[2] = new Plane(rot * new Vector3(0f, 1f, tanV), pos);
                planes[3] = new Plane(rot * new Vector3(0f, -1f, tanV), pos);
            }
            planes[4] = new Plane(forward, pos + forward * near);
            planes[5] = new Plane(-forward, pos + forward * far);
            return planes;
        }

        /// <summary>True when the box is inside or crosses every plane.</summary>
        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            var c = bounds.center;
            var e = bounds.extents;
            foreach (var p in planes)
            {
                var n = p.normal;
                var farthest = new Vector3(
                    c.x + (n.x >= 0f ? e.x : -e.x),
                    c.y + (n.y >= 0f ? e.y : -e.y),
                    c.z + (n.z >= 0f ? e.z : -e.z));
                if (p.GetDistanceToPoint(farthest) < 0f) return false;
            }
            return true;
        }
    }

    /// <summary>Editor drawing; nothing is drawn here.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawSphere(Vector3 center, float radius) { }

        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}
