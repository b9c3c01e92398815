using UnityEngine;

/// <summary>
/// Look input shared between InputHandler, which writes it each frame (with invert-Y already
/// applied), and CameraController, which turns the camera from it.
/// </summary>
[CreateAssetMenu(fileName = "CameraInputData", menuName = "FirstPersonController/Data/CameraInputData", order = 0)]
public class CameraInputData : ScriptableObject
{
    /// <summary>
    /// Look delta this frame: X turns right, Y looks up.
    /// </summary>
    public float InputVectorX;
    public float InputVectorY;

    public void ResetInput()
    {
        InputVectorX = 0f;
        InputVectorY = 0f;
    }
}
