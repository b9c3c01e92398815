// Stand-in for the grass painter asset's GrassComputeScript (plain: keeps what the game assigns, draws no grass).
using UnityEngine;
using UnityEngine.Rendering;

public class GrassComputeScript : MonoBehaviour
{
    public ShadowCastingMode castShadow = ShadowCastingMode.On;

    /// <summary>
    /// The camera the grass is culled and faded against, and the object that bends it.
    /// </summary>
    public Camera AssignedCamera { get; private set; }
    public MonoBehaviour InteractionAffector { get; private set; }

    public void AssignCamera(Camera camera)
    {
        AssignedCamera = camera;
    }

    public void AssignInteractionAffector(MonoBehaviour affector)
    {
        InteractionAffector = affector;
    }
}
