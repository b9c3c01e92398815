// Stand-in for Unity's UnityEngine.VFX.VisualEffect (plain: Play/Stop and the exposed values the game's scripts set, kept by
// property id so they can be read back; nothing is simulated or drawn).
using System.Collections.Generic;

namespace UnityEngine.VFX
{
    public class VisualEffect : Behaviour
    {
        private readonly Dictionary<int, object> values = new Dictionary<int, object>();

        /// <summary>How many times Play was called.</summary>
        public int playCount { get; private set; }

        public bool isPlaying { get; private set; }

        public void Play()
        {
            playCount++;
            isPlaying = true;
        }

        public void Stop() => isPlaying = false;

        public void SetFloat(string name, float f) => SetFloat(Shader.PropertyToID(name), f);
        public void SetFloat(int nameID, float f) => values[nameID] = f;
        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));
        /// <summary>
        /// A property never set reads as 0 here because there is no graph to supply defaults,
        /// whereas Unity returns the value the effect's graph gives it.
        /// </summary>
        public float GetFloat(int nameID) => values.TryGetValue(nameID, out var v) && v is float f ? f : 0f;

        public void SetInt(string name, int i) => SetInt(Shader.PropertyToID(name), i);
        public void SetInt(int nameID, int i) => values[nameID] = i;
        public int GetInt(string name) => GetInt(Shader.PropertyToID(name));
        public int GetInt(int nameID) => values.TryGetValue(nameID, out var v) && v is int i ? i : 0;

        public void SetVector4(string name, Vector4 v) => SetVector4(Shader.PropertyToID(name), v);
        public void SetVector4(int nameID, Vector4 v) => values[nameID] = v;
        public Vector4 GetVector4(string name) => GetVector4(Shader.PropertyToID(name));
        public Vector4 GetVector4(int nameID) => values.TryGetValue(nameID, out var v) && v is Vector4 x ? x : default;

        public void SetMesh(string name, Mesh m) => SetMesh(Shader.PropertyToID(name), m);
        public void SetMesh(int nameID, Mesh m) => values[nameID] = m;
        public Mesh GetMesh(string name) => GetMesh(Shader.PropertyToID(name));
        public Mesh GetMesh(int nameID) => values.TryGetValue(nameID, out var v) ? v as Mesh : null;
    }
}
