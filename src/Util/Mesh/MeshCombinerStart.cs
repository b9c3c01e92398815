/*
 * Combines child meshes at Start through the assigned MeshCombiner and offers NaughtyAttributes
 * inspector buttons. These estimate the combined vertex count, combine with multi-material and UV
 * map generation enabled, split every submesh into its own child object, or move the mesh pivot to
 * its bounds center. GetTotalPolygons makes two passes over the combiner's mesh filters: the first
 * collects distinct shared materials, the second builds CombineInstances per material and sums
 * vertex counts.
 */
using System.Collections.Generic;
using NaughtyAttributes;
using UnityEngine;

namespace Util.Mesh
{
    public class MeshCombinerStart : MonoBehaviour
    {
        /// <summary>
        /// MeshCombiner Reference, Assign in Editor
        /// </summary>
        [SerializeField] private MeshCombiner meshCombiner;

        /// <summary>
        /// Combine meshes on start
        /// </summary>
        private void Start()
        {
            meshCombiner.CombineMeshes(true);
        }

        /// <summary>
        /// Finds all vertexes that have all the same materials
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="combiner"></param>
        /// <returns></returns>
        private int GetTotalPolygons(Transform parent, MeshCombiner combiner)
        {
            var meshFilters = combiner.GetMeshFiltersToCombine();

            var meshRenderers = new MeshRenderer[meshFilters.Length];
            // Slot 0 holds this object's renderer, and both loops read from i + 1, so
            // meshFilters[0] is never counted; an empty filter array throws here.
            meshRenderers[0] = GetComponent<MeshRenderer>();

            var uniqueMaterials = new List<Material>();

            long vertexCount = 0;

            //Обчислення матеріалів
            for (var i = 0; i < meshFilters.Length - 1; i++)
            {
                // Renderers are cached in this pass so the second pass can reuse them without
                // another GetComponent.
                meshRenderers[i + 1] = meshFilters[i + 1].GetComponent<MeshRenderer>();
                if (meshRenderers[i + 1] != null)
                {
                    var sharedMaterials = meshRenderers[i + 1].sharedMaterials;
                    for (var j = 0; j < sharedMaterials.Length; j++)
                        if (!uniqueMaterials.Contains(sharedMaterials[j]))
                            uniqueMaterials.Add(sharedMaterials[j]);
                }
            }

            var combineInstances = new List<CombineInstance>();

            vertexCount = 0;

            //Создаём полигоны
            for (var j = 0; j < uniqueMaterials.Count; j++)
            {
                // The list is cleared for each material, so it ends up holding only the last
                // material's instances; only the vertex total leaves this method.
                combineInstances.Clear();
                for (var i = 0; i < meshFilters.Length - 1; i++)
                {
                    if (meshRenderers[i + 1] != null)
                    {
                        var materials = meshRenderers[i + 1].sharedMaterials;
                        for (var m = 0; m < materials.Length; m++)
                            if (uniqueMaterials[j] == materials[m])
                            {
                                var ci = new CombineInstance();

                                ci.subMeshIndex = m;
                                ci.mesh = meshFilters[i + 1].sharedMesh;

                                ci.transform = meshFilters[i + 1].transform.localToWorldMatrix;


                                combineInstances.Add(ci);

                                // The whole mesh's vertex array is added once per matching
                                // submesh: a 100-vertex mesh whose two submeshes use two distinct
                                // materials adds 200.
                                vertexCount += ci.mesh.vertices.Length;
                            }
                    }
                }
            }

            //find the total polygon count

            return (int) vertexCount;
        }


        #region Debugger buttons

        [Button("Get Value")]
        public void GetValue()
        {
            if (meshCombiner == null)
            {
                // Falls back to a MeshCombiner on this same object when none was assigned.
                meshCombiner = GetComponent<MeshCombiner>();
            }

            var vertexCount = GetTotalPolygons(transform, meshCombiner);

            // 65535 is the 16-bit index buffer limit, so a total of 70000 takes the red branch.
            if (vertexCount <= 65535)
            {
                Debug.Log("<color=#00cc00><b>Mesh will created with " + vertexCount + " vertices</b></color>");
            }
            else
            {
                Debug.Log("<color=#ff3300><b>Mesh will created with " + vertexCount + " over 65535 vertices.</b></color>");
            }
        }

        [Button("Combine")]
        public void Combine()
        {
            if (meshCombiner == null)
            {
                meshCombiner = GetComponent<MeshCombiner>();
            }

            // These flags stay set on the combiner after this call.
            meshCombiner.CreateMultiMaterialMesh = true;
            meshCombiner.GenerateUVMap = true;
            meshCombiner.CombineMeshes(true);
        }

        [Button("Split all Meshes")]
        public void SplitMeshes()
        {
            var children = GetComponentsInChildren<MeshRenderer>();
            // The renderer array is taken before splitting, so pieces created during the loop are
            // not split again; this object's own renderer is included.
            foreach (var child in children) SplitMesh(child);

            Debugger.Logger("Splited " + gameObject.name);
        }


        public void SplitMesh(MeshRenderer sourceRenderer)
        {
            var meshFilter = sourceRenderer.GetComponent<MeshFilter>();
            var meshRenderer = sourceRenderer.GetComponent<MeshRenderer>();

            if (meshFilter == null || meshRenderer == null) return;
            var sourceMesh = meshFilter.sharedMesh;

            // Objects without a mesh are skipped.
            if (sourceMesh == null || sourceMesh.subMeshCount < 1) return;

            var split_count = sourceMesh.subMeshCount;

            // Template with MeshFilter and MeshRenderer that is cloned for each submesh and
            // removed with DestroyImmediate afterwards.
            var reference = new GameObject(sourceRenderer.name, typeof(MeshFilter), typeof(MeshRenderer));

            for (var i = 0; i < split_count; i++)
            {
                var split = new UnityEngine.Mesh();

                // Each piece copies all vertices, normals and UVs but only submesh i's triangles,
                // so a mesh with 3 submeshes gives 3 children that each carry the full vertex set.
                split.vertices = sourceMesh.vertices;
                split.normals = sourceMesh.normals;
                split.uv = sourceMesh.uv;
                split.triangles = sourceMesh.GetTriangles(i);


                // Parented to the source so every piece keeps its transform.
                var new_mesh_instance = Instantiate(reference, sourceRenderer.transform);
                new_mesh_instance.GetComponent<MeshFilter>().mesh = split;
                // Submesh i takes material i when one exists, otherwise the first material: with 3
                // submeshes and 2 materials, the third piece uses sharedMaterial.
                new_mesh_instance.GetComponent<MeshRenderer>().sharedMaterial =
                    i < meshRenderer.sharedMaterials.Length
                        ? meshRenderer.sharedMaterials[i]
                        : meshRenderer.sharedMaterial;
            }

            DestroyImmediate(reference);
        }

        [Button("Center Mesh")]
        private void CenterMeshPivot()
        {
            // Edits the shared mesh in place, so every object using this mesh is shifted as well.
            var mesh = GetComponent<MeshFilter>().sharedMesh;

            var center = mesh.bounds.center;
            var vertices = mesh.vertices;

            // With center (1,0,2), a vertex at (1,1,2) becomes (0,1,0); moving the transform by
            // center keeps the world position only under identity rotation and unit scale.
            for (var i = 0; i < vertices.Length; i++) vertices[i] -= center;

            mesh.vertices = vertices;
            mesh.RecalculateBounds();
            mesh.RecalculateNormals();

            transform.position += center;
        }
    }
        #endregion
}
