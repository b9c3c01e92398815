/*
 * Shows a translucent placement preview of an item under the mouse and sends a place request on
 * click. preview(itemId) swaps the preview object and stores the id. While an id is set, Update
 * snaps the object to the cell under the raycast hit and lets the scroll wheel rotate it; a left
 * click sends its position and yaw, then clears the preview with preview(-1).
 */
using UnityEngine;

public class BuildMode : MonoBehaviour
{
    public static BuildMode Instance { get; private set;}
    private GameObject previewObject;
    /// <summary>
    /// -1 means no preview is active, and Update does nothing then.
    /// </summary>
    private int previewItemId = -1;

    public void Awake(){
        Instance = this;
    }

    /// <summary>
    /// The previous preview object is destroyed first; passing -1 ends preview mode without loading
    /// anything.
    /// </summary>
    public void preview(int itemId){
        if(previewObject != null){
            Destroy(previewObject);
        }
        if(itemId != -1){
            GameObject item = OnDemandLoader.Load<GameObject>("items/"+itemId.ToString());
            previewObject = Instantiate(item);
        }
        previewItemId = itemId;
    }
    
    public void Update(){
        if(previewItemId != -1){
            RaycastHit hit;
            if(Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 1000f)){
                previewObject.SetActive(true);
                previewObject.transform.position = hit.point;
                // Snaps to the centre of a one-unit cell, e.g. hit x 3.7 gives 3.5, with y taken
                // from the terrain height rather than the hit point.
                previewObject.transform.position = new Vector3(Mathf.Floor(hit.point.x)+0.5f, World.Instance.getHeight(hit.point), Mathf.Floor(hit.point.z)+0.5f);
                previewObject.transform.localScale = new Vector3(8,8,8);
                foreach(Renderer rend in previewObject.GetComponentsInChildren<Renderer>()){
                    // Using material rather than sharedMaterial gives each renderer its own
                    // instance, so the half-alpha tint affects only the preview.
                    rend.material.color = new Color(1,1,1,0.5f);
                }
            }else{
                previewObject.SetActive(false);
            }
            if(Input.GetMouseButtonDown(0)){
                PacketManager.sendPlaceItem(previewItemId, previewObject.transform.position.x, previewObject.transform.position.y, previewObject.transform.position.z, previewObject.transform.rotation.eulerAngles.y);
                preview(-1);
            }
            if(Input.GetAxis("Mouse ScrollWheel") > 0f){
                previewObject.transform.Rotate(Vector3.up, 10f);
            }else if(Input.GetAxis("Mouse ScrollWheel") < 0f){
                previewObject.transform.Rotate(Vector3.up, -10f);
            }
        }
    }
}
