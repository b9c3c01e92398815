/*
 * Hides this blocker's mesh at start, leaving the object in place, or logs an error when it has no
 * MeshRenderer.
 */
using UnityEngine;
public class WorldBoundryBlockers : MonoBehaviour
{
    void Start()
    {
        MeshRenderer mr = GetComponent<MeshRenderer>();
        if(mr == null){
            Debug.LogError("There is no mesh renderer on " + gameObject.name + ". Are you sure you put this on the right object?");
            return;
        }
        mr.enabled = false;
    }
}
