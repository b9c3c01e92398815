// Stand-in for Unity's UnityEngine.Camera and Light (plain, for running the game's scripts outside the engine). Nothing is
// rendered; the screen/world conversions use real perspective (or orthographic) math over Screen.width x Screen.height.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        private static readonly List<Camera> all = new List<Camera>();

        private float m_Aspect = -1f;

        public Camera()
        {
            all.Add(this);
        }

        /// <summary>The first enabled camera tagged "MainCamera" on an active scene object, else the first enabled camera.</summary>
        public static Camera main
        {
            get
            {
                var live = MiscRegistry.Live(all);
                Camera first = null;
                foreach (var c in live)
                {
                    if (!c.enabled) continue;
                    if (c.CompareTag("MainCamera")) return c;
                    if (first == null) first = c;
                }
                return first;
            }
        }

        public float fieldOfView { get; set; } = 60f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);

        /// <summary>Width over height; follows the screen unless set.</summary>
        public float aspect
        {
            get => m_Aspect > 0f ? m_Aspect : (float)pixelWidth / Math.Max(1, pixelHeight);
            set => m_Aspect = value;
        }

        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;

        /// <summary>How many times Render was called (nothing is drawn).</summary>
        public int renderCount { get; private set; }

        public void Render() => renderCount++;

        public Ray ScreenPointToRay(Vector3 pos)
        {
            var t = transform;
            var rot = t.rotation;
            float nx = 2f * pos.x / Math.Max(1, pixelWidth) - 1f;
            float ny = 2f * pos.y / Math.Max(1, pixelHeight) - 1f;
            if (orthographic)
            {
                float halfH = orthographicSize, halfW = halfH * aspect;
                var origin = t.position + rot * new Vector3(nx * halfW, ny * halfH, nearClipPlane);
                return new Ray(origin, rot * Vector3.forward);
            }
            float tanV = (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            var local = new Vector3(nx * tanV * aspect, ny * tanV, 1f);
            var dir = rot * local;
            return new Ray(t.position + dir * nearClipPlane, dir);
        }

        /// <summary>Screen pixel position (x, y) and the distance in front of the camera (z).</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var t = transform;
            var local = Quaternion.Inverse(t.rotation) * (position - t.position);
            float w = pixelWidth, h = pixelHeight;
            float nx, ny;
            if (orthographic)
            {
                float halfH = orthographicSize, halfW = halfH * aspect;
                nx = local.x / halfW;
                ny = local.y / halfH;
            }
            else
            {
                float tanV = (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
                float z = Math.Abs(local.z) < 1e-6f ? 1e-6f : local.z;
                nx = local.x / (z * tanV * aspect);
                ny = local.y / (z * tanV);
            }
            return new Vector3((nx + 1f) * 0.5f * w, (ny + 1f) * 0.5f * h, local.z);
        }
    }

    public class Light : Behaviour
    {
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
    }
}
