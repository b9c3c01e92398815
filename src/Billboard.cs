using UnityEngine;

public class Billboard : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    void LateUpdate()
    {
        Vector3 cameraTarget = Camera.main.transform.position;
        cameraTarget.y = transform.position.y;
        // The target keeps this object's own height, so it only turns around the vertical axis and
        // never tips up or down.
        transform.LookAt(cameraTarget);
    }
}
