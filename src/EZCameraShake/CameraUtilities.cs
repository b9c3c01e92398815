namespace EZCameraShake
{
    using UnityEngine;
    
    /// <summary>
    /// Camera utilities class.
    /// </summary>
    public class CameraUtilities
    {
        /// <summary>
        /// Smoothly dampleucs between two eulers. Needed since quaternion slerping sometimes doesn't work correctly for short distances.
        /// </summary>
        /// <returns>The damped euler between the two vectors.</returns>
        public static Vector3 SmoothDampEuler(Vector3 current, Vector3 target,ref Vector3 velocity, float smoothTime)
        {
            // Each axis goes through SmoothDampAngle so it wraps at 360 degrees: from 350 towards
            // 10 it moves +20 rather than -340.
            Vector3 result;
            // velocity is read and written per axis, so the caller must pass the same vector every
            // frame for the damping to carry over.
            result.x = Mathf.SmoothDampAngle(current.x, target.x, ref velocity.x, smoothTime);
            result.y = Mathf.SmoothDampAngle(current.y, target.y, ref velocity.y, smoothTime);
            result.z = Mathf.SmoothDampAngle(current.z, target.z, ref velocity.z, smoothTime);
            return result;
        }

        /// <summary>
        /// Multiply the two vectors together in the correct order.
        /// </summary>
        public static Vector3 MultiplyVectors(Vector3 v, Vector3 w)
        {
            // Component-wise product, not a dot or cross product: (1,2,3) and (4,5,6) give
            // (4,10,18).
            v.x *= w.x;
            v.y *= w.y;
            v.z *= w.z;
            return v;
        }
    }
}
