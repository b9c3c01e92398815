// Stand-in for the Mesh Combiner asset's MeshCombiner (plain: joins the child meshes into one mesh on this object).
using System.Collections.Generic;
using UnityEngine;

public class MeshCombiner : MonoBehaviour
{
    /// <summary>
    /// Kept as set; the stand-in always makes a single-submesh mesh.
    /// </summary>
    public bool CreateMultiMaterialMesh;

    /// <summary>
    /// Kept as set; no lightmap UVs are generated.
    /// </summary>
    public bool GenerateUVMap;

    /// <summary>
    /// This object's own MeshFilter (when it has one) first, then those of its children.
    /// </summary>
    public MeshFilter[] GetMeshFiltersToCombine()
    {
        return GetComponentsInChildren<MeshFilter>();
    }

    /// <summary>
    /// Concatenates the children's meshes, moved into this object's space, into one mesh on this
    /// object's MeshFilter, and switches the children's renderers off.
    /// </summary>
    public void CombineMeshes(bool showCreatedMeshInfo)
    {
        List<Vector3> vertices = new List<Vector3>();
        List<int> triangles = new List<int>();
        List<Vector2> uvs = new List<Vector2>();

        foreach (MeshFilter filter in GetMeshFiltersToCombine())
        {
            // This object's own filter receives the result.
            if (filter.gameObject == gameObject || filter.sharedMesh == null)
                continue;

            Mesh source = filter.sharedMesh;
            Vector3[] sourceVertices = source.vertices;
            Vector2[] sourceUVs = source.uv;
            int offset = vertices.Count;

            for (int i = 0; i < sourceVertices.Length; i++)
            {
                vertices.Add(transform.InverseTransformPoint(filter.transform.TransformPoint(sourceVertices[i])));
                bool hasUV = sourceUVs != null && i < sourceUVs.Length;
                uvs.Add(hasUV ? sourceUVs[i] : Vector2.zero);
            }

            foreach (int index in source.triangles)
                triangles.Add(offset + index);

            MeshRenderer childRenderer = filter.GetComponent<MeshRenderer>();
            if (childRenderer != null)
                childRenderer.enabled = false;
        }

        Mesh combined = new Mesh();
        combined.name = gameObject.name + "_Combined";
        combined.vertices = vertices.ToArray();
        combined.triangles = triangles.ToArray();
        combined.uv = uvs.ToArray();

        MeshFilter target = GetComponent<MeshFilter>();
        if (target == null)
            target = gameObject.AddComponent<MeshFilter>();
        target.sharedMesh = combined;

        if (showCreatedMeshInfo)
            Debug.Log("Mesh created with " + vertices.Count + " vertices.");
    }
}
