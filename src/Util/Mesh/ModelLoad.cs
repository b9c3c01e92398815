using NaughtyAttributes;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Util.Mesh
{
    public class ModelLoad : MonoBehaviour
    {
        public List<Material> indexation = new List<Material>();

        [Button("Sort Inside Objects By Materials")]
        public void SortInsideObjectsByMaterials()
        {
            // The key is the sorted indices of a renderer's materials in indexation. Materials 3
            // and 1 give "Mat: 1 3". Order is ignored, duplicates are kept, and unlisted materials
            // give -1.
            var groupDictionary = new Dictionary<string, GameObject>();
            // ToList snapshots the renderers before reparenting changes the hierarchy.
            foreach (var meshFilter in gameObject.transform.GetComponentsInChildren<MeshRenderer>().ToList())
            {
                var materials = meshFilter.sharedMaterials;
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
                    meshFilter.gameObject.transform.parent = materialObject.transform;
                else
                {
                    var obj = new GameObject(materialKey);
                    // Groups become direct children of this object. Assigning parent keeps each
                    // object's world pose.
                    obj.transform.parent = transform;
                    groupDictionary.Add(materialKey, obj);
                    meshFilter.gameObject.transform.parent = obj.transform;
                }
            }
        }

        [Button("SortObjectsByMaterials")]
        public void SortObjectsByMaterial()
        {
            var groupDictionary = new Dictionary<string, GameObject>();
            var MeshFilters = new List<MeshRenderer>();
            // Only direct children are scanned. They are collected first so reparenting does not
            // shift GetChild indices during iteration.
            for (int i = 0; i < transform.childCount; i++)
            {
                var obj = transform.GetChild(i);
                try
                {
                    var meshFilter = obj.GetComponent<MeshRenderer>();
                    if (meshFilter)
                        MeshFilters.Add(meshFilter);
                }
                catch (System.Exception e)
                {
                    Debug.Log(e.Message);
                }
            }

            foreach (var meshFilter in MeshFilters)
            {
                var materials = meshFilter.sharedMaterials;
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
                    meshFilter.gameObject.transform.parent = materialObject.transform;
                else
                {
                    var obj = new GameObject(materialKey);
                    obj.transform.parent = transform;
                    groupDictionary.Add(materialKey, obj);
                    meshFilter.gameObject.transform.parent = obj.transform;
                }
            }
        }

        [Button("SortObjectsByMaterialsTwo")]
        public void SortObjectsByMaterialTwo()
        {
            var materialGroups = new Dictionary<Material, GameObject>();

            // Scene-wide, keyed only on each renderer's first shared material. Groups are created
            // at the scene root, and renderers without a material are skipped with a warning.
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
