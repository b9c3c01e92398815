/*
 * Supplies a serializable min/max range that returns a random float between its bounds, and a
 * helper that smooths each axis of an Euler angle vector on its own with Mathf.SmoothDampAngle.
 */
using System;
using UnityEngine;
/// <summary>
/// Random values generator and other utils
/// </summary>

[Serializable]
public struct Range
{
    public float Min;
    public float Max;

    /// <summary>
    /// Float UnityEngine.Random.Range includes both ends, so Min equal to Max always returns that
    /// one value.
    /// </summary>
    public float Sample() => UnityEngine.Random.Range(Min, Max);
}

public static class Vector3Utility
{
    public static Vector3 SmoothDampAngle(Vector3 from, Vector3 to, ref Vector3 velocity, float smoothTime)
    {
        return new Vector3(
            Mathf.SmoothDampAngle(from.x, to.x, ref velocity.x, smoothTime),
            Mathf.SmoothDampAngle(from.y, to.y, ref velocity.y, smoothTime),
            Mathf.SmoothDampAngle(from.z, to.z, ref velocity.z, smoothTime)
        );
    }
}
