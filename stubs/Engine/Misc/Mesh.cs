// Stand-in for Unity's UnityEngine.Mesh, MeshTopology, BoneWeight, CombineInstance and MeshFilter (plain geometry data kept in
// arrays, with real bounds and normal recalculation; nothing is uploaded or drawn).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum MeshTopology
    {
        Triangles = 0,
        Quads = 2,
        Lines = 3,
        LineStrip = 4,
        Points = 5
    }

    public struct BoneWeight
    {
        public int boneIndex0 { get; set; }
        public int boneIndex1 { get; set; }
        public int boneIndex2 { get; set; }
        public int boneIndex3 { get; set; }
        public float weight0 { get; set; }
        public float weight1 { get; set; }
        public float weight2 { get; set; }
        public float weight3 { get; set; }
    }

    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public int subMeshIndex { get; set; }
        public Matrix4x4 transform { get; set; }
    }

    /// <summary>Arrays are copied in and out, as the engine does, so callers never share them with the mesh (a mesh never changes an array in place).</summary>
    public class Mesh : Object
    {
        private Vector3[] m_Vertices = new Vector3[0];
        private Vector3[] m_Normals = new Vector3[0];
        private Vector2[] m_Uv = new Vector2[0];
        private Color[] m_Colors = new Color[0];
        private BoneWeight[] m_BoneWeights = new BoneWeight[0];
        private int[][] m_SubMeshes = { new int[0] };
        private MeshTopology[] m_Topologies = { MeshTopology.Triangles };
        private Bounds m_Bounds;

        public Mesh() { }

        public int vertexCount => m_Vertices.Length;

        public Vector3[] vertices
        {
            get => (Vector3[])m_Vertices.Clone();
            set => m_Vertices = Copy(value);
        }

        /// <summary>
        /// Unity rejects normals, uv, colors or boneWeights arrays whose length differs from
        /// vertexCount, while these stub setters accept an array of any length.
        /// </summary>
        public Vector3[] normals
        {
            get => (Vector3[])m_Normals.Clone();
            set => m_Normals = Copy(value);
        }

        public Vector2[] uv
        {
            get => (Vector2[])m_Uv.Clone();
            set => m_Uv = Copy(value);
        }

        public Color[] colors
        {
            get => (Color[])m_Colors.Clone();
            set => m_Colors = Copy(value);
        }

        public BoneWeight[] boneWeights
        {
            get => (BoneWeight[])m_BoneWeights.Clone();
            set => m_BoneWeights = Copy(value);
        }

        /// <summary>All submeshes' indices one after another; setting it leaves one submesh.</summary>
        public int[] triangles
        {
            get
            {
                var all = new List<int>();
                foreach (var s in m_SubMeshes) all.AddRange(s);
                return all.ToArray();
            }
            set
            {
                m_SubMeshes = new[] { Copy(value) };
                m_Topologies = new[] { MeshTopology.Triangles };
                RecalculateBounds();
            }
        }

        public int subMeshCount
        {
            get => m_SubMeshes.Length;
            set
            {
                int n = Math.Max(0, value);
                var subs = new int[n][];
                var tops = new MeshTopology[n];
                for (int i = 0; i < n; i++)
                {
                    subs[i] = i < m_SubMeshes.Length ? m_SubMeshes[i] : new int[0];
                    tops[i] = i < m_Topologies.Length ? m_Topologies[i] : MeshTopology.Triangles;
                }
                m_SubMeshes = subs;
                m_Topologies = tops;
            }
        }

        public Bounds bounds
        {
            get => m_Bounds;
            set => m_Bounds = value;
        }

        public int[] GetTriangles(int submesh) => (int[])m_SubMeshes[submesh].Clone();

        public void SetVertices(List<Vector3> inVertices) => m_Vertices = inVertices?.ToArray() ?? new Vector3[0];

        public void SetNormals(List<Vector3> inNormals) => m_Normals = inNormals?.ToArray() ?? new Vector3[0];

        public void SetColors(List<Color> inColors) => m_Colors = inColors?.ToArray() ?? new Color[0];

        /// <summary>Only channel 0 (uv) is kept.</summary>
        public void SetUVs(int channel, Vector2[] uvs)
        {
            // Unity stores UVs in up to eight channels, while this stub silently ignores every
            // channel but 0.
            if (channel == 0) uv = uvs;
        }

        public void SetIndices(int[] indices, MeshTopology topology, int submesh)
        {
            // Unity rejects a submesh index at or past subMeshCount, while this stub raises
            // subMeshCount to fit it.
            if (submesh >= subMeshCount) subMeshCount = submesh + 1;
            var subs = (int[][])m_SubMeshes.Clone();
            var tops = (MeshTopology[])m_Topologies.Clone();
            subs[submesh] = Copy(indices);
            tops[submesh] = topology;
            m_SubMeshes = subs;
            m_Topologies = tops;
            RecalculateBounds();
        }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0)
            {
                m_Bounds = default;
                return;
            }
            var min = m_Vertices[0];
            var max = m_Vertices[0];
            foreach (var v in m_Vertices)
            {
                min = new Vector3(Math.Min(min.x, v.x), Math.Min(min.y, v.y), Math.Min(min.z, v.z));
                max = new Vector3(Math.Max(max.x, v.x), Math.Max(max.y, v.y), Math.Max(max.z, v.z));
            }
            m_Bounds = new Bounds((min + max) * 0.5f, max - min);
        }

        /// <summary>Each vertex normal is the normalized sum of the (area-weighted) normals of the triangles that use it.</summary>
        public void RecalculateNormals()
        {
            var n = new Vector3[m_Vertices.Length];
            for (int s = 0; s < m_SubMeshes.Length; s++)
            {
                if (m_Topologies[s] != MeshTopology.Triangles) continue;
                var tri = m_SubMeshes[s];
                for (int i = 0; i + 2 < tri.Length; i += 3)
                {
                    int a = tri[i], b = tri[i + 1], c = tri[i + 2];
                    if (a >= n.Length || b >= n.Length || c >= n.Length) continue;
                    var face = Vector3.Cross(m_Vertices[b] - m_Vertices[a], m_Vertices[c] - m_Vertices[a]);
                    n[a] += face;
                    n[b] += face;
                    n[c] += face;
                }
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            m_Normals = n;
        }

        /// <summary>A full copy of this mesh's data (used where the engine hands out a mesh instance).</summary>
        internal Mesh Duplicate(string newName)
        {
            return new Mesh
            {
                name = newName,
                m_Vertices = m_Vertices,
                m_Normals = m_Normals,
                m_Uv = m_Uv,
                m_Colors = m_Colors,
                m_BoneWeights = m_BoneWeights,
                m_SubMeshes = m_SubMeshes,
                m_Topologies = m_Topologies,
                m_Bounds = m_Bounds
            };
        }

        private static T[] Copy<T>(T[] a) => a == null ? new T[0] : (T[])a.Clone();
    }

    public class MeshFilter : Component
    {
        private Mesh m_Mesh;
        private bool instanced;

        public Mesh sharedMesh
        {
            get => m_Mesh;
            set
            {
                m_Mesh = value;
                instanced = false;
            }
        }

        /// <summary>This filter's own copy of the mesh, made on first use (as the engine does); setting it assigns directly.</summary>
        public Mesh mesh
        {
            get
            {
                if (m_Mesh != null && !instanced)
                {
                    m_Mesh = m_Mesh.Duplicate(m_Mesh.name + " Instance");
                    instanced = true;
                }
                return m_Mesh;
            }
            set
            {
                m_Mesh = value;
                instanced = true;
            }
        }
    }
}
