/*
 * Swaps between two water objects when PlayerEntity raises its static detect events. Handlers are
 * added in Awake and removed in OnDestroy so the static events stop calling a destroyed component.
 */
using UnityEngine;

public class PPDetector : MonoBehaviour
{
    public SphereCollider sphereCollider;
    public GameObject waterForZone;
    public GameObject waterBase;
    
    private void Awake() {
        PlayerEntity.OnDetectPP += Activate;
        PlayerEntity.OnDetectClosePP += DeActivate;
    }

    private void Activate(){
        waterForZone.SetActive(true);
        waterBase.SetActive(false);
    }

    private void DeActivate(){
        waterForZone.SetActive(false);
        waterBase.SetActive(true); 
    }

    private void OnDestroy() {
        PlayerEntity.OnDetectPP -= Activate;
        PlayerEntity.OnDetectClosePP -= DeActivate;
    }

    private void OnDrawGizmosSelected() {
        
        Gizmos.color = Color.blue;
        // Editor-only aid that shows the collider radius while the object is selected.
        Gizmos.DrawSphere(transform.position, sphereCollider.radius);
    }
}
