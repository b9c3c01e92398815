using UnityEngine;

/// <summary>
/// Movement input shared between InputHandler, which writes it each frame, and
/// FirstPersonController, which moves the player from it.
/// </summary>
[CreateAssetMenu(fileName = "MovementInputData", menuName = "FirstPersonController/Data/MovementInputData", order = 1)]
public class MovementInputData : ScriptableObject
{
    /// <summary>
    /// Stick or key axes in -1..1: X strafes right, Y moves forward.
    /// </summary>
    public float InputVectorX;
    public float InputVectorY;

    public bool JumpClicked;
    public bool RunClicked;
    public bool RunReleased;
    /// <summary>
    /// Latched run state: set by RunClicked, cleared by RunReleased.
    /// </summary>
    public bool runPressed;

    /// <summary>
    /// The asset outlives play sessions, so InputHandler clears it at Start.
    /// </summary>
    public void ResetInput()
    {
        InputVectorX = 0f;
        InputVectorY = 0f;

        JumpClicked = false;
        RunClicked = false;
        RunReleased = false;
        runPressed = false;
    }
}
