// Stand-in for Unity's Unity.Mathematics float3 and math (plain, for running the game's scripts outside the engine).
using System;

#pragma warning disable CS8981

namespace Unity.Mathematics
{
    [Serializable]
    public struct float3 : IEquatable<float3>
    {
        public float x;
        public float y;
        public float z;

        public float3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static implicit operator UnityEngine.Vector3(float3 v) => new UnityEngine.Vector3(v.x, v.y, v.z);
        public static implicit operator float3(UnityEngine.Vector3 v) => new float3(v.x, v.y, v.z);

        public bool Equals(float3 other) => x == other.x && y == other.y && z == other.z;
        public override bool Equals(object other) => other is float3 v && Equals(v);
        /// <summary>
        /// Combines the three fields with HashCode, so hash values differ from Unity's float3,
        /// whose hash comes from math.hash.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(x, y, z);
        public override string ToString() => "float3(" + x + "f, " + y + "f, " + z + "f)";
    }

    public static class math
    {
        public static float sqrt(float x) => MathF.Sqrt(x);
        public static double sqrt(double x) => Math.Sqrt(x);
    }
}
