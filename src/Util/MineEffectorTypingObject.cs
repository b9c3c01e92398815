/*
 * Spawns effect prefabs for an object that can be hit. The Effect comes from the EffectorParticle
 * asset, by index or by name through effectsTyping, when hasParticleEffector is set; otherwise
 * baseEffect is used. The prefab is instantiated at a ray hit, a position, a transform or this
 * object's pose. When autoDestroy is set, the copy is destroyed after liveTime seconds through
 * Task.Delay. The Play methods are async void, so callers return before the delay ends.
 */
using UnityEngine;
using NaughtyAttributes;
using System.Threading.Tasks;
using Weapons;

namespace Util
{
    public class MineEffectorTypingObject : MonoBehaviour
    {
        [BoxGroup("Effect Type ")] public string type;
        [BoxGroup("Effect Type ")] public OreItemType typeAxe;

        [BoxGroup("Effect Type "), SerializeField]
        private MeshCollider objectMeshCollider;

        [BoxGroup("Effect Type "), SerializeField]
        private MeshFilter objectMesh;

        [BoxGroup("Effect Type "), SerializeField]
        private bool hasParticleEffector;

        [BoxGroup("Effect Type "), ShowIf("hasParticleEffector"), SerializeField]
        private EffectorParticle weapon;

        [BoxGroup("Effect Type ")] public Effect baseEffect;

        public EffectorParticle Get => weapon;


        public void CreateEffectByRayHit(RaycastHit hit)
        {
            // Only baseEffect is checked, so nothing spawns when it is missing, even if the name
            // lookup would find an effector entry.
            if (baseEffect == null || baseEffect.effect == null)
            {
                return;
            }

            var position = hit.point;
            // Lifts the effect 0.09 units off the surface: a hit at (0,0,0) with normal up spawns
            // at (0,0.09,0).
            var offset = hit.normal * 0.09f;

            var new_position = position + offset;

            PlayEffectAtPosition(TryGetEffectByName(type), new_position);
        }

        public void PlayEffectByIndex(int effectIndex)
        {
            PlayEffect(TryGetEffect(effectIndex), TryGetTarget());
        }

        public void PlayEffectByIndexAtPosition(int effectIndex, Vector3 position)
        {
            PlayEffectAtPosition(TryGetEffect(effectIndex), position);
        }

        public void PlayEffectByIndexAtTransform(int effectIndex, Transform targetExtern)
        {
            PlayEffectAtTransform(TryGetEffect(effectIndex), targetExtern);
        }

        public void PlayEffectByIndexAtPositionAndRotation(int effectIndex, Vector3 position, Quaternion rotation)
        {
            PlayEffectAtPositionAndRotation(TryGetEffect(effectIndex), position, rotation);
        }

        public Effect TryGetEffectByName(string effectName)
        {
            var index = -1;

            if (hasParticleEffector)
            {
                // List IndexOf needs an exact match; -1 means the name is unknown.
                index = weapon.effectsTyping.IndexOf(effectName);
                if (index != -1) return TryGetEffect(index);
            }


            // Reached with no effector or an unknown name, and returns baseEffect.
            return TryGetEffect(index, true);
        }

        private Effect TryGetEffect(int index, bool isBaseEffect = false)
        {
            // Without an effector, any index gives baseEffect; with one, the index is not
            // range-checked, so -1 or a value past the end throws ArgumentOutOfRangeException.
            return hasParticleEffector && !isBaseEffect ? Get.effects[index] : baseEffect;
        }


        private Transform TryGetTarget()
        {
            return transform;
        }


        private static async void PlayEffect(Effect effect, Transform selfTransform)
        {
            if (effect == null || effect.effect == null)
            {
                return;
            }
            
            // With no transform, the prefab keeps its own default pose.
            var spawnedEffect = selfTransform != null
                ? Instantiate(effect.effect, selfTransform.position, selfTransform.rotation)
                : Instantiate(effect.effect);
            await AwaitToEffectRunTime(effect, spawnedEffect);
        }

        private static async void PlayEffectAtPosition(Effect effect, Vector3 position)
        {
            if (effect == null || effect.effect == null)
            {
                return;
            }
            var spawnedEffect = Instantiate(effect.effect, position, Quaternion.identity);
            await AwaitToEffectRunTime(effect, spawnedEffect);
        }

        private static async void PlayEffectAtPositionAndRotation(Effect effect, Vector3 position, Quaternion rotation)
        {
            if (effect == null || effect.effect == null)
            {
                return;
            }
            var spawnedEffect = Instantiate(effect.effect, position, rotation);
            await AwaitToEffectRunTime(effect, spawnedEffect);
        }

        private static async void PlayEffectAtTransform(Effect effect, Transform target)
        {
            if (effect == null || effect.effect == null)
            {
                return;
            }
            var spawnedEffect = Instantiate(effect.effect, target.position, target.rotation);
            await AwaitToEffectRunTime(effect, spawnedEffect);
        }

        private static async Task AwaitToEffectRunTime(Effect effect, GameObject spawnedEffect)
        {
            // With autoDestroy off, the spawned copy is left in the scene.
            if (effect.autoDestroy)
            {
                // Seconds become milliseconds: 1.5 gives 1500, and fractions of a millisecond are
                // truncated.
                await Task.Delay((int) (effect.liveTime * 1000));
                ObjectDestroyer(spawnedEffect);
            }
        }

        private static void ObjectDestroyer(GameObject spawnedEffect)
        {
            // Destroys the copy only if it still exists.
            if (spawnedEffect.gameObject != null)
            {
                Destroy(spawnedEffect);
            }
        }
    }
}
