using UnityEngine;

/// <summary>
/// Simple first-person controller: mouse look plus CharacterController movement.
/// </summary>
public class FPS_Controller : MonoBehaviour
{
    [SerializeField] private CharacterController CharacterController = default;

    [SerializeField] private float MoveSpeed;
    [SerializeField] private float MouseSpeed;

    [SerializeField] private Transform Camera;

    private Vector3 translationV3;


    private float mouseX;
    private float mouseY;

    private float XRotation;
    
  
    private void Awake()
    {
        Cursor.lockState = CursorLockMode.Locked;
    }

    private void Update()
    {
         // The vertical axis goes into x and horizontal into z; the move line below maps x to
         // forward and z to right.
         translationV3.x = Input.GetAxis("Vertical");
         translationV3.z = Input.GetAxis("Horizontal");

        mouseX = Input.GetAxis("Mouse X") * MouseSpeed * Time.deltaTime;
        mouseY = Input.GetAxis("Mouse Y") * MouseSpeed * Time.deltaTime;

        XRotation -= mouseY;
        // Pitch is limited so the camera cannot flip over.
        XRotation = Mathf.Clamp(XRotation, -90, 90);


        Camera.localRotation = Quaternion.Euler(XRotation, 0, 0);
        transform.Rotate(Vector3.up * mouseX);
        translationV3 = (transform.forward * translationV3.x) + (transform.right * translationV3.z);
        // Constant downward push of 50 units a second, whatever the move speed, keeps the
        // controller grounded.
        translationV3 *= MoveSpeed;
        translationV3.y = -50f;
        CharacterController.Move(translationV3 * Time.deltaTime);

    }
}
