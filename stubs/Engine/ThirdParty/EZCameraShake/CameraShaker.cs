// Stand-in for EZ Camera Shake's CameraShaker and CameraShakeInstance (plain, for running the game's scripts outside the engine).
// ShakeOnce records the shake; a shake is dropped once its fade-in and fade-out times have passed, so
// ShakeInstances shows the shakes going on. The camera is not moved.
using System.Collections.Generic;
using UnityEngine;

namespace EZCameraShake
{
    public class CameraShakeInstance
    {
        public float Magnitude;
        public float Roughness;
        public Vector3 PositionInfluence;
        public Vector3 RotationInfluence;

        private readonly float fadeInDuration;
        private readonly float fadeOutDuration;
        private float age;

        public CameraShakeInstance(float magnitude, float roughness, float fadeInTime, float fadeOutTime)
        {
            Magnitude = magnitude;
            Roughness = roughness;
            fadeInDuration = fadeInTime;
            fadeOutDuration = fadeOutTime;
        }

        // True once the shake has faded in and out (CameraShakeState lives in the game's own EZCameraShake code).
        internal bool Finished => age >= fadeInDuration + fadeOutDuration;

        internal void Advance(float deltaTime)
        {
            age += deltaTime;
        }
    }

    public class CameraShaker : MonoBehaviour
    {
        // The most recently awoken shaker.
        public static CameraShaker Instance;

        public Vector3 DefaultPosInfluence = new Vector3(0.15f, 0.15f, 0.15f);
        public Vector3 DefaultRotInfluence = new Vector3(1, 1, 1);

        private readonly List<CameraShakeInstance> cameraShakeInstances = new List<CameraShakeInstance>();

        // A copy of the shakes still going on.
        public List<CameraShakeInstance> ShakeInstances => new List<CameraShakeInstance>(cameraShakeInstances);

        private void Awake()
        {
            Instance = this;
        }

        public CameraShakeInstance ShakeOnce(float magnitude, float roughness, float fadeInTime, float fadeOutTime)
        {
            var shake = new CameraShakeInstance(magnitude, roughness, fadeInTime, fadeOutTime);
            shake.PositionInfluence = DefaultPosInfluence;
            shake.RotationInfluence = DefaultRotInfluence;
            cameraShakeInstances.Add(shake);
            return shake;
        }

        private void Update()
        {
            for (int i = cameraShakeInstances.Count - 1; i >= 0; i--)
            {
                cameraShakeInstances[i].Advance(Time.deltaTime);
                if (cameraShakeInstances[i].Finished)
                    cameraShakeInstances.RemoveAt(i);
            }
        }
    }
}
