// Stand-in for Unity's UnityEngine.Rendering (AmbientMode, ShadowCastingMode, Volume, VolumeProfile, VolumeComponent,
// parameters) and UnityEngine.Rendering.Universal (DepthOfField, LensDistortion, ForwardRendererData, ScriptableRendererFeature):
// plain state that the game's scripts set and read back; nothing is rendered.
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public enum AmbientMode
    {
        Skybox = 0,
        Trilight = 1,
        Flat = 3,
        Custom = 4
    }

    public enum ShadowCastingMode
    {
        Off = 0,
        On = 1,
        TwoSided = 2,
        ShadowsOnly = 3
    }

    public class VolumeParameter<T>
    {
        public VolumeParameter(T value = default, bool overrideState = false)
        {
            this.value = value;
            this.overrideState = overrideState;
        }

        public virtual T value { get; set; }
        public bool overrideState { get; set; }
    }

    public class FloatParameter : VolumeParameter<float>
    {
        public FloatParameter(float value, bool overrideState = false) : base(value, overrideState) { }
    }

    public class ClampedFloatParameter : FloatParameter
    {
        private float m_Value;

        public ClampedFloatParameter(float value, float min, float max, bool overrideState = false) : base(value, overrideState)
        {
            this.min = min;
            this.max = max;
            this.value = value;
        }

        public float min { get; set; }
        public float max { get; set; }

        public override float value
        {
            get => m_Value;
            set => m_Value = max > min ? Mathf.Clamp(value, min, max) : value;
        }
    }

    /// <summary>One override inside a VolumeProfile.</summary>
    public class VolumeComponent : ScriptableObject
    {
        public bool active = true;
    }

    public class VolumeProfile : ScriptableObject
    {
        public List<VolumeComponent> components = new List<VolumeComponent>();

        /// <summary>Adds an override of type T (the way the editor does) and returns it.</summary>
        public T Add<T>(bool overrides = false) where T : VolumeComponent
        {
            var c = (T)Activator.CreateInstance(typeof(T), true);
            c.name = typeof(T).Name;
            components.Add(c);
            return c;
        }

        public bool TryGet<T>(out T component) where T : VolumeComponent
        {
            foreach (var c in components)
                if (c is T t)
                {
                    component = t;
                    return true;
                }
            component = null;
            return false;
        }
    }

    public class Volume : MonoBehaviour
    {
        public VolumeProfile sharedProfile;

        private VolumeProfile m_Profile;

        /// <summary>The profile in use: the shared one, or an empty one made on first use when none is set.</summary>
        public VolumeProfile profile
        {
            get
            {
                if (m_Profile == null) m_Profile = sharedProfile != null ? sharedProfile : ScriptableObject.CreateInstance<VolumeProfile>();
                return m_Profile;
            }
            set => m_Profile = value;
        }
    }
}

namespace UnityEngine.Rendering.Universal
{
    public sealed class DepthOfField : VolumeComponent
    {
    }

    public sealed class LensDistortion : VolumeComponent
    {
        public ClampedFloatParameter intensity = new ClampedFloatParameter(0f, -1f, 1f);
    }

    /// <summary>A render pass added to a renderer; here only its on/off state.</summary>
    public class ScriptableRendererFeature : ScriptableObject
    {
        [SerializeField] private bool m_Active = true;

        public bool isActive => m_Active;

        public void SetActive(bool active) => m_Active = active;
    }

    public class ScriptableRendererData : ScriptableObject
    {
        public List<ScriptableRendererFeature> rendererFeatures = new List<ScriptableRendererFeature>();

        /// <summary>Times SetDirty was called (the renderer would be rebuilt).</summary>
        public int dirtyCount { get; private set; }

        public void SetDirty() => dirtyCount++;
    }

    public class ForwardRendererData : ScriptableRendererData
    {
    }
}
