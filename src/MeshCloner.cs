/*
 * Places one instance of the preset at each listed object's position and rotation, and gives it
 * that object's local scale.
 */
using System.Collections.Generic;
using NaughtyAttributes;
using UnityEngine;

public class MeshCloner : MonoBehaviour
{
    public List<GameObject> GameObjects = new List<GameObject>();
    public GameObject preset;

    /// <summary>
    /// NaughtyAttributes draws this method as a "clone" button in the Inspector.
    /// </summary>
    [Button("clone")]
    public void Clone()
    {
        foreach (GameObject building in GameObjects)
        {
            var buildingTransform = building.transform;
            var clone =
                Instantiate(preset, buildingTransform.position, buildingTransform.rotation);

            clone.transform.localScale = buildingTransform.localScale;
        }
    }
}
