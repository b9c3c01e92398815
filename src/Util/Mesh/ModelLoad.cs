/*
 * Inspector buttons that regroup renderers under new parent objects by material. The first two
 * methods map each renderer's sharedMaterials to their positions in indexation, sort them into a
 * key such as "Mat: 0 2", and place renderers with equal keys under one group beneath this
 * transform. SortInsideObjectsByMaterials uses every descendant renderer, while
 * SortObjectsByMaterial uses only direct children. SortObjectsByMaterialTwo groups every active
 * Renderer found in the scene by its first material, under new root objects.
 */
using NaughtyAttributes;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Util.Mesh
{
    public class ModelLoad : MonoBehaviour
    {
        /// <summary>
        /// A material missing from this list maps to -1, so all unlisted materials look alike:
        /// "Mat: -1 3" matches any renderer with one unlisted material plus material 3.
        /// </summary>
        public List<Material> indexation = new List<Material>();

        [Button("Sort Inside Objects By Materials")]
        public void SortInsideObjectsByMaterials()
        {
            var groupDictionary = new Dictionary<string, GameObject>();
            // ToList takes a snapshot so reparenting inside the loop does not disturb the
            // iteration.
            foreach (var meshRenderer in gameObject.transform.GetComponentsInChildren<MeshRenderer>().ToList())
            {
                var materials = meshRenderer.sharedMaterials;
                List<int> materialIndexList = new List<int>();
                foreach (var material in materials)
                {
                    materialIndexList.Add(indexation.IndexOf(material));
                }
                // Sorting makes the key independent of material order: [2,0] and [0,2] both give
                // "Mat: 0 2". Duplicate indices are kept.
                materialIndexList.Sort();
                var materialKey = "Mat:";
                foreach (var materialIndex in materialIndexList)
                    materialKey += string.Format(" {0}", materialIndex);
                GameObject materialObject;
                if (groupDictionary.TryGetValue(materialKey, out materialObject))
                    meshRenderer.gameObject.transform.parent = materialObject.transform;
                else
                {
                    // The key doubles as the group object's name.
                    var groupObject = new GameObject(materialKey);
                    groupObject.transform.parent = transform;
                    groupDictionary.Add(materialKey, groupObject);
                    meshRenderer.gameObject.transform.parent = groupObject.transform;
                }
            }
        }

        [Button("SortObjectsByMaterials")]
        public void SortObjectsByMaterial()
        {
            var groupDictionary = new Dictionary<string, GameObject>();
            var meshRenderers = new List<MeshRenderer>();
            // Children are collected first because reparenting them would shift GetChild indices
            // during the loop.
            for (int i = 0; i < transform.childCount; i++)
            {
                var child = transform.GetChild(i);
                try
                {
                    var meshRenderer = child.GetComponent<MeshRenderer>();
                    // Unity's bool conversion is false for a missing component.
                    if (meshRenderer)
                        meshRenderers.Add(meshRenderer);
                }
                catch (System.Exception e)
                {
                    Debug.Log(e.Message);
                }
            }

            foreach (var meshRenderer in meshRenderers)
            {
                var materials = meshRenderer.sharedMaterials;
                List<int> materialIndexList = new List<int>();
                foreach (var material in materials)
                {
                    materialIndexList.Add(indexation.IndexOf(material));
                }
                materialIndexList.Sort();
                var materialKey = "Mat:";
                foreach (var materialIndex in materialIndexList)
                    materialKey += string.Format(" {0}", materialIndex);
                GameObject materialObject;
                if (groupDictionary.TryGetValue(materialKey, out materialObject))
                    meshRenderer.gameObject.transform.parent = materialObject.transform;
                else
                {
                    var groupObject = new GameObject(materialKey);
                    groupObject.transform.parent = transform;
                    groupDictionary.Add(materialKey, groupObject);
                    meshRenderer.gameObject.transform.parent = groupObject.transform;
                }
            }
        }

        [Button("SortObjectsByMaterialsTwo")]
        public void SortObjectsByMaterialTwo()
        {
            // Keyed by Material reference, so two materials with the same name get separate groups
            // that share a name.
            var materialGroups = new Dictionary<Material, GameObject>();

            // Searches the whole scene, not just this object's children.
            foreach (var renderer in FindObjectsOfType<Renderer>())
            {
                if (renderer.sharedMaterial == null)
                {
                    Debug.LogWarning("Об'єкт " + renderer.gameObject.name + " не має матеріалу.");
                    continue;
                }

                var materialKey = renderer.sharedMaterial;
                if (!materialGroups.ContainsKey(materialKey))
                {
                    GameObject groupObject = new GameObject(materialKey.name + "_Group");
                    // Groups are placed at the hierarchy root.
                    groupObject.transform.parent = null; // Переносимо групу у корінь ієрархії
                    materialGroups[materialKey] = groupObject;
                }

                // Переносимо об'єкт до відповідної групи
                renderer.transform.parent = materialGroups[materialKey].transform;
            }

            Debug.Log("Сортування об'єктів за матеріалами завершено.");
        }
    }
}
