// Stand-in for Unity's UnityEngine.Animator, AnimatorStateInfo, RuntimeAnimatorController, Animation, AnimationClip and
// AnimationState (plain: parameters are stored and read back; a played state runs for its length at the animator's speed and
// then the animator is back in its entry state; nothing moves any bones).
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
    }

    public struct AnimatorStateInfo
    {
        private readonly string m_Name;

        internal AnimatorStateInfo(string name, float normalizedTime, float length)
        {
            m_Name = name ?? "";
            this.normalizedTime = normalizedTime;
            this.length = length;
        }

        public float normalizedTime { get; }
        public float length { get; }

        /// <summary>True for the state's name, with or without the "Base Layer." path.</summary>
        public bool IsName(string name) =>
            !string.IsNullOrEmpty(m_Name) && (name == m_Name || name == "Base Layer." + m_Name);
    }

    public class Animator : Behaviour
    {
        private static readonly Dictionary<int, string> names = new Dictionary<int, string>();
        private static readonly uint[] crcTable = BuildCrcTable();

        private readonly Dictionary<int, object> parameters = new Dictionary<int, object>();
        private string stateName = "";
        private float stateTime;
        private float lastSample;
        private float m_Speed = 1f;

        /// <summary>How long a played state lasts, in seconds at speed 1.</summary>
        public float stateLength { get; set; } = 1f;

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public bool applyRootMotion { get; set; }

        public float speed
        {
            get => m_Speed;
            set
            {
                Advance();
                m_Speed = value;
            }
        }

        /// <summary>The hash the engine gives a name (CRC-32 of its UTF-8 bytes); the same name always gives the same hash.</summary>
        public static int StringToHash(string name)
        {
            name ??= "";
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in Encoding.UTF8.GetBytes(name)) crc = crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
            int hash = unchecked((int)(crc ^ 0xFFFFFFFFu));
            names[hash] = name;
            return hash;
        }

        // --- Parameters (names and hashes share one store) ---

        public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);
        public void SetBool(int id, bool value) => parameters[id] = value;
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public bool GetBool(int id) => parameters.TryGetValue(id, out var v) && v is bool b && b;

        public void SetFloat(string name, float value) => SetFloat(StringToHash(name), value);
        public void SetFloat(int id, float value) => parameters[id] = value;
        public float GetFloat(string name) => GetFloat(StringToHash(name));
        public float GetFloat(int id) => parameters.TryGetValue(id, out var v) && v is float f ? f : 0f;

        /// <summary>A trigger stays set until ResetTrigger (there is no state machine here to consume it); read it with GetBool.</summary>
        public void SetTrigger(string name) => SetTrigger(StringToHash(name));
        public void SetTrigger(int id) => parameters[id] = true;
        public void ResetTrigger(string name) => ResetTrigger(StringToHash(name));
        public void ResetTrigger(int id) => parameters[id] = false;

        // --- States ---

        public void Play(string stateName) => Play(stateName, -1, float.NegativeInfinity);
        public void Play(string stateName, int layer) => Play(stateName, layer, float.NegativeInfinity);

        public void Play(string stateName, int layer, float normalizedTime)
        {
            stateName ??= "";
            if (stateName.StartsWith("Base Layer.", StringComparison.Ordinal)) stateName = stateName.Substring("Base Layer.".Length);
            StringToHash(stateName);
            this.stateName = stateName;
            stateTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime * stateLength;
            lastSample = Time.time;
        }

        public void Play(int stateNameHash) => Play(stateNameHash, -1, float.NegativeInfinity);
        public void Play(int stateNameHash, int layer) => Play(stateNameHash, layer, float.NegativeInfinity);

        public void Play(int stateNameHash, int layer, float normalizedTime) =>
            Play(names.TryGetValue(stateNameHash, out var n) ? n : stateNameHash.ToString(), layer, normalizedTime);

        /// <summary>The state last played while it runs (normalizedTime 0..1); afterwards the unnamed entry state.</summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            Advance();
            float len = stateLength > 0f ? stateLength : 1f;
            if (stateName.Length > 0 && stateTime >= len) stateName = "";
            return new AnimatorStateInfo(stateName, stateTime / len, len);
        }

        private void Advance()
        {
            float now = Time.time;
            if (enabled) stateTime += (now - lastSample) * m_Speed;
            lastSample = now;
        }

        private static uint[] BuildCrcTable()
        {
            var table = new uint[256];
            for (uint i = 0; i < 256; i++)
            {
                uint c = i;
                for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                table[i] = c;
            }
            return table;
        }
    }

    public class AnimationClip : Object
    {
        /// <summary>Length in seconds (placeholders last one second).</summary>
        public float length { get; set; } = 1f;
    }

    public class AnimationState
    {
        internal AnimationState(string name, AnimationClip clip)
        {
            this.name = name;
            this.clip = clip;
        }

        public string name { get; }
        public AnimationClip clip { get; }
        public float speed { get; set; } = 1f;
        public float time { get; set; }
        public float length => clip != null ? clip.length : 0f;
        public float normalizedTime
        {
            get => length > 0f ? time / length : 0f;
            set => time = value * length;
        }
    }

    /// <summary>The legacy animation component: named states over clips; playing advances a state's time at its speed.</summary>
    public class Animation : Behaviour
    {
        private readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        private readonly List<AnimationClip> clips = new List<AnimationClip>();
        private AnimationState current;
        private float lastSample;

        public bool isPlaying
        {
            get
            {
                Advance();
                return current != null;
            }
        }

        /// <summary>The state for a clip name (clips are added with AddClip, as the inspector's list would hold them).</summary>
        public AnimationState this[string name]
        {
            get
            {
                if (name == null) return null;
                if (states.TryGetValue(name, out var s)) return s;
                AnimationClip c = clips.Find(x => x.name == name);
                if (c == null) return null;
                s = new AnimationState(name, c);
                states[name] = s;
                return s;
            }
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null) return;
            clips.Add(clip);
            states[newName] = new AnimationState(newName, clip);
        }

        public bool Play(string animation)
        {
            var s = this[animation];
            if (s == null) return false;
            current = s;
            lastSample = Time.time;
            return true;
        }

        public void Stop()
        {
            current = null;
        }

        private void Advance()
        {
            float now = Time.time;
            if (current != null && enabled)
            {
                current.time += (now - lastSample) * current.speed;
                bool ended = current.speed >= 0f ? current.time >= current.length : current.time <= 0f;
                if (ended && current.speed != 0f)
                {
                    current.time = 0f;
                    current = null;
                }
            }
            lastSample = now;
        }
    }
}
