/*
 * Logs how many active scene objects sit on each layer, then lists the named user layers that no
 * object uses. It runs once when the component wakes.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ObjectLayerChecker : MonoBehaviour
{
    private void Awake() {
        CheckUsedLayers();
    }

    public static void CheckUsedLayers() {
        Debug.Log("Check used layers");
        Dictionary<string, int> layerCounts = new Dictionary<string, int>();
        // Without an argument this finds only active objects, so a layer used only by inactive
        // objects is reported as unused.
        List<GameObject> sceneObjects = FindObjectsOfType<GameObject>().ToList();

        for (int i = 0; i < sceneObjects.Count; i++) {
            string layerName = LayerMask.LayerToName(sceneObjects[i].layer);
            if (layerCounts.ContainsKey(layerName)) {
                layerCounts[layerName]++;
            }
            else {
                layerCounts.Add(layerName, 1);
            }
        }

        foreach (KeyValuePair<string, int> count in layerCounts) {
            Debug.Log(count.Key + ": " + count.Value);
        }

        List<string> allLayerNames = new List<string>();
        // Layers 0 to 7 are built-in, so only user layers 8 to 31 are checked. An unnamed layer
        // returns an empty name and is skipped.
        for (int i = 8; i <= 31; i++) {
            string layerName = LayerMask.LayerToName(i);
            if (layerName.Length > 0) {
                allLayerNames.Add(layerName);
            }
        }

        List<string> usedLayerNames = layerCounts.Keys.ToList();
        List<string> unusedLayerNames = allLayerNames.Except(usedLayerNames).ToList();
        string unusedLayers = string.Join(", ", unusedLayerNames);

        Scene currentScene = SceneManager.GetActiveScene();
        Debug.Log("Unused layers in " + currentScene.name + ": " + unusedLayers);
        Debug.Log("Check used layers done");
    }
}
