/*
 * Per-object settings read by World: largeObject skips distance culling, and destroyOnStart hides
 * the object for good. Interactable objects within interactDistance of the player set the prompt
 * from interactMessage.
 */
using UnityEngine;

public class WorldObject : MonoBehaviour
{

    [Tooltip("Is the object culled at a near distance?")]
    public bool largeObject;
    [Tooltip("Can players walk on top of the object, bridges etc.")]
    public bool canWalkOnTop;
    [Tooltip("can players walk through the object, portals etc.")]
    public bool canWalkThrough;
    [Tooltip("Set to true for objects which can be interacted with. e.g ammo box")]
    public bool interactiable;
    [Tooltip("The message to show to the player when they can interact with this object")]
    [TextArea(1,2)]
    public string interactMessage = "Press i to re-stock ammo.";
    [Tooltip("The distance from the object the player needs to be to interact")]
    public float interactDistance = 3f;
    [Tooltip("The distance from the object the player needs to be to interact")]
    public bool destroyOnStart;

    public bool showInteractionRadius;

    private void OnDrawGizmos() {
        // In the editor, when showInteractionRadius is on, draws a wire sphere for the
        // interactDistance range that World checks.
        if(showInteractionRadius) Gizmos.DrawWireSphere(transform.position, interactDistance);
    }
}
