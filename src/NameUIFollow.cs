using TMPro;
using UnityEngine;

/* Description:
 * Add to name TMP board above player model, this will make the board look at the main camera, so the player can always see it
 * May need to manually move up the name board to match the transform location of what is seen:
 * 
 * |PLAYER MODEL|
 *      | <- BOARD MIGHT NEED TO MOVE UP BY DEFAULT: 2.2, X: 0, Z: 0. 
 *
 * This is so the names are not too low on models that are taller in height.
 */
public class NameUIFollow : MonoBehaviour
{
    public Collider RootParentCollider;
    public TextMeshProUGUI PlayersNameTag;
    private void Update()
    {
        if (Player.Instance == null) return;
        if (Player.Instance.GetPlayerFirstPersonCamera())
        {
            var planes = GeometryUtility.CalculateFrustumPlanes(Player.Instance.GetPlayerFirstPersonCamera());
            var rootBounds = RootParentCollider.bounds;

            // The tag shows only when the root collider's bounds touch the camera frustum and the
            // root is under 10 units from the camera.
            var canSeeCollider = GeometryUtility.TestPlanesAABB(planes, rootBounds) &&
                                 Vector3.Distance(RootParentCollider.gameObject.transform.position, Player.Instance.GetPlayerFirstPersonCameraPosition()) < 10;
            
            PlayersNameTag.enabled = canSeeCollider;
        }
        else
        {
            Debug.Log("Local Player First person camera is null. This should not happen.");
        }
        
    }

    private void LateUpdate()
    {
        if (Player.Instance != null)
        {
            // Forward points from the camera through the tag, so the text faces the camera
            // unmirrored. Running in LateUpdate means the camera has already moved this frame.
            transform.rotation = Quaternion.LookRotation(transform.position - Player.Instance.GetPlayerFirstPersonCameraPosition());
        }
    }
}
