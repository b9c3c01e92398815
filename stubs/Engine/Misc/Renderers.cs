// Stand-in for Unity's UnityEngine.Renderer, MeshRenderer, SkinnedMeshRenderer, TrailRenderer and ParticleSystem (plain state
// that the game's scripts set and read back; nothing is drawn).
using System;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private bool m_Enabled = true;
        private Material[] m_Materials = new Material[0];
        private bool[] m_Instanced = new bool[0];

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;

        public Material sharedMaterial
        {
            get => m_Materials.Length > 0 ? m_Materials[0] : null;
            set
            {
                if (m_Materials.Length == 0) sharedMaterials = new[] { value };
                else
                {
                    m_Materials = (Material[])m_Materials.Clone();
                    m_Materials[0] = value;
                    m_Instanced = (bool[])m_Instanced.Clone();
                    m_Instanced[0] = false;
                }
            }
        }

        public Material[] sharedMaterials
        {
            get => (Material[])m_Materials.Clone();
            set
            {
                m_Materials = value == null ? new Material[0] : (Material[])value.Clone();
                m_Instanced = new bool[m_Materials.Length];
            }
        }

        /// <summary>This renderer's own copy of its first material, made on first use (as the engine does).</summary>
        public Material material
        {
            get
            {
                if (m_Materials.Length == 0) return null;
                InstanceSlot(0);
                return m_Materials[0];
            }
            set
            {
                sharedMaterial = value;
                if (m_Instanced.Length > 0) m_Instanced[0] = true;
            }
        }

        /// <summary>This renderer's own copies of all its materials (the array itself is a copy).</summary>
        public Material[] materials
        {
            get
            {
                for (int i = 0; i < m_Materials.Length; i++) InstanceSlot(i);
                return (Material[])m_Materials.Clone();
            }
            set
            {
                sharedMaterials = value;
                for (int i = 0; i < m_Instanced.Length; i++) m_Instanced[i] = true;
            }
        }

        private void InstanceSlot(int i)
        {
            if (m_Instanced[i] || m_Materials[i] == null) return;
            m_Materials = (Material[])m_Materials.Clone();
            m_Instanced = (bool[])m_Instanced.Clone();
            var copy = new Material(m_Materials[i]);
            copy.name = m_Materials[i].name + " (Instance)";
            m_Materials[i] = copy;
            m_Instanced[i] = true;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
        public Transform[] bones { get; set; } = new Transform[0];
        public Transform rootBone { get; set; }
        public bool updateWhenOffscreen { get; set; }

        /// <summary>Copies the mesh as it is now into the given mesh (there is no skinning here, so the pose is the bind pose).</summary>
        public void BakeMesh(Mesh mesh)
        {
            if (mesh == null) throw new ArgumentNullException(nameof(mesh));
            var src = sharedMesh;
            if (src == null) return;
            mesh.vertices = src.vertices;
            mesh.normals = src.normals;
            mesh.uv = src.uv;
            mesh.subMeshCount = src.subMeshCount;
            for (int i = 0; i < src.subMeshCount; i++) mesh.SetIndices(src.GetTriangles(i), MeshTopology.Triangles, i);
        }
    }

    public class TrailRenderer : Renderer
    {
        /// <summary>How many times the trail was cleared.</summary>
        public int clearCount { get; private set; }

        /// <summary>
        /// Only counts the call: no trail points are kept, so there is nothing to remove.
        /// </summary>
        public void Clear() => clearCount++;
    }

    public class ParticleSystem : Component
    {
        private bool playing;
        private ParticleSystem.MinMaxGradient m_StartColor = new MinMaxGradient(Color.white);

        public bool isPlaying => playing && MiscRegistry.InScene(this);

        public MainModule main => new MainModule(this);

        public void Play() => Play(true);

        /// <summary>
        /// Only sets the playing flag and emits nothing. There is no duration or looping, so a
        /// system keeps playing until Stop, while in Unity a non-looping system stops once its
        /// duration runs out.
        /// </summary>
        public void Play(bool withChildren)
        {
            playing = true;
            if (withChildren) foreach (var ps in GetComponentsInChildren<ParticleSystem>()) if (ps != this) ps.playing = true;
        }

        public void Stop() => Stop(true);

        public void Stop(bool withChildren)
        {
            playing = false;
            if (withChildren) foreach (var ps in GetComponentsInChildren<ParticleSystem>(true)) if (ps != this) ps.playing = false;
        }

        /// <summary>A view onto the system's main settings; setting a value writes through to the system.</summary>
        public struct MainModule
        {
            private readonly ParticleSystem system;

            internal MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            public MinMaxGradient startColor
            {
                get => system.m_StartColor;
                set => system.m_StartColor = value;
            }
        }

        public struct MinMaxGradient
        {
            public MinMaxGradient(Color color)
            {
                this.color = color;
            }

            public Color color { get; set; }

            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }
    }
}
