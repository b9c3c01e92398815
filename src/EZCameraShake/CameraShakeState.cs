/*
 * Four shake phases in order: FadingIn 0 through Inactive 3.
 */
namespace EZCameraShake
{
    public enum CameraShakeState
    {
        FadingIn,
        FadingOut,
        Sustained,
        Inactive
    }
}
