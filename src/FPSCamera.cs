using UnityEngine;

/// <summary>
/// Mouse-look camera with arrow-key movement. Yaw goes to characterBody when assigned, otherwise to
/// this transform.
/// </summary>
public class FPSCamera : MonoBehaviour
{
    [Space(20)]
    [Header("Mouse Look Settings :")]
    public Vector2 clampInDegrees = new Vector2(360, 180);
    public Vector2 sensitivity = new Vector2(2.0f, 2.0f);
    public Vector2 smoothing = new Vector2(3, 3);

    private Vector2 _mouseAbsolute;
    private Vector2 _smoothMouse;
    public bool lockCursor;

    [Space(20)]
    [Header("Camera Move Settings :")]
    public float speed = 30.0f;

    public KeyCode fwdKey = KeyCode.UpArrow;
    public KeyCode leftKey = KeyCode.LeftArrow;
    public KeyCode backKey = KeyCode.DownArrow;
    public KeyCode rightKey = KeyCode.RightArrow;
    public Vector2 targetDirection;
    public Vector2 targetCharacterDirection;
    public GameObject characterBody;

    // Assign this if there's a parent object controlling motion, such as a Character Controller.
    // Yaw rotation will affect this object instead of the camera if set.


    void Start()
    {
        // Base orientations captured at start. Mouse rotation is applied on top of these each
        // frame.
        targetDirection = transform.localRotation.eulerAngles;
        if (characterBody)
        {
            targetCharacterDirection = characterBody.transform.localRotation.eulerAngles;
        }
    }


    void Update()
    {
        // Reapplied every frame, so changing lockCursor takes effect immediately.
        Screen.lockCursor = lockCursor;
        Quaternion targetOrientation = Quaternion.Euler(targetDirection);
        // Ensure the character is also facing direction of the camera
        Quaternion targetCharacterOrientation = Quaternion.Euler(targetCharacterDirection);

        // Get raw mouse input for a cleaner reading on more sensitive mice.
        var mouseDelta = new Vector2(Input.GetAxisRaw("Mouse X"), Input.GetAxisRaw("Mouse Y"));

        // Scale input against the sensitivity setting and multiply that against the smoothing value.
        mouseDelta = Vector2.Scale(mouseDelta, new Vector2(sensitivity.x * smoothing.x, sensitivity.y * smoothing.y));

        // Interpolate mouse movement over time to apply smoothing delta.
        _smoothMouse.x = Mathf.Lerp(_smoothMouse.x, mouseDelta.x, 1f / smoothing.x);
        // Each frame moves 1/smoothing of the way toward the new input. With smoothing 3, a jump
        // of 6 becomes 2, then 3.33, and so on.
        _smoothMouse.y = Mathf.Lerp(_smoothMouse.y, mouseDelta.y, 1f / smoothing.y);

        // Find the absolute mouse movement value from point zero.
        _mouseAbsolute += _smoothMouse;

        // Clamp and apply the local x value first, so as not to be affected by world transforms.
        if (clampInDegrees.x < 360)
            _mouseAbsolute.x = Mathf.Clamp(_mouseAbsolute.x, -clampInDegrees.x * 0.5f, clampInDegrees.x * 0.5f);

        // Then clamp and apply the global y value.
        if (clampInDegrees.y < 360)
            _mouseAbsolute.y = Mathf.Clamp(_mouseAbsolute.y, -clampInDegrees.y * 0.5f, clampInDegrees.y * 0.5f);

        Quaternion xRotate = Quaternion.AngleAxis(-_mouseAbsolute.y, targetOrientation * Vector3.right);
        transform.localRotation = xRotate;


        // Multiplies the starting orientation back in after the pitch rotation.
        transform.localRotation *= targetOrientation;


        if (characterBody)
        {
            // Yaw is set absolutely from the accumulated x rather than added per frame.
            Quaternion yRotate = Quaternion.AngleAxis(_mouseAbsolute.x, characterBody.transform.up);
            characterBody.transform.localRotation = yRotate;
            characterBody.transform.localRotation *= targetCharacterOrientation;
        }
        else
        {
            Quaternion yRotate = Quaternion.AngleAxis(_mouseAbsolute.x, transform.InverseTransformDirection(Vector3.up));
            transform.localRotation *= yRotate;

        }

        if (Input.GetKey(rightKey))
        {
            // Speed is in units per second because it is scaled by deltaTime.
            transform.Translate(new Vector3(speed * Time.deltaTime, 0, 0));
        }
        if (Input.GetKey(leftKey))
        {
            transform.Translate(new Vector3(-speed * Time.deltaTime, 0, 0));
        }
        if (Input.GetKey(backKey))
        {
            transform.Translate(new Vector3(0, 0, -speed * Time.deltaTime));
        }
        if (Input.GetKey(fwdKey))
        {
            transform.Translate(new Vector3(0, 0, speed * Time.deltaTime));
        }
    }
}
