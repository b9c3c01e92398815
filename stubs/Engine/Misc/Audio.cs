// Stand-in for Unity's UnityEngine.AudioSource, AudioClip, AudioRolloffMode and UnityEngine.Audio.AudioMixer/AudioMixerGroup
// (plain: nothing is heard; a source "plays" a clip for the clip's length and can be asked what it plays, mixers keep their values).
using System;
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public enum AudioRolloffMode
    {
        Logarithmic = 0,
        Linear = 1,
        Custom = 2
    }

    public class AudioClip : Object
    {
        /// <summary>Length in seconds (placeholders last one second).</summary>
        public float length { get; set; } = 1f;
    }

    public class AudioSource : Behaviour
    {
        private bool clipPlaying;
        private float clipEndsAt;
        private float oneShotsEndAt = float.NegativeInfinity;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public float spatialBlend { get; set; }
        public float spread { get; set; }
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public AudioRolloffMode rolloffMode { get; set; } = AudioRolloffMode.Logarithmic;
        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        /// <summary>The clip last started by Play or PlayOneShot (null before any).</summary>
        public AudioClip lastPlayedClip { get; private set; }

        /// <summary>True from Play/PlayOneShot until Stop, the end of the clip (a looping clip does not end), or the source being disabled.</summary>
        public bool isPlaying
        {
            get
            {
                if (!isActiveAndEnabled) Stop();
                return (clipPlaying && (loop || Time.time < clipEndsAt)) || Time.time < oneShotsEndAt;
            }
        }

        public void Play()
        {
            if (!isActiveAndEnabled || clip == null) return;
            lastPlayedClip = clip;
            clipPlaying = true;
            clipEndsAt = Time.time + Duration(clip);
        }

        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (!isActiveAndEnabled || clip == null) return;
            lastPlayedClip = clip;
            oneShotsEndAt = Math.Max(oneShotsEndAt, Time.time + Duration(clip));
        }

        public void Stop()
        {
            clipPlaying = false;
            oneShotsEndAt = float.NegativeInfinity;
        }

        private float Duration(AudioClip c)
        {
            float p = Math.Abs(pitch);
            return p > 0f ? c.length / p : float.PositiveInfinity;
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> values = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            values[name] = value;
            return true;
        }

        /// <summary>False when the value was never set.</summary>
        public bool GetFloat(string name, out float value) => values.TryGetValue(name, out value);
    }

    public class AudioMixerGroup : Object
    {
    }
}
