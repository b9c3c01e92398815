/*
 * Asset of Effect entries with a parallel list of type names; a name's index in effectsTyping
 * selects the entry at the same index in effects, so both lists must stay aligned.
 */
using System.Collections.Generic;
using NaughtyAttributes;
using UnityEngine;


namespace Util
{
    [CreateAssetMenu(fileName = "Effect", menuName = "Effects/Effector")]
    public class EffectorParticle : ScriptableObject
    {
        [BoxGroup("Effector ")]public bool hasWeaponTarget;
        [BoxGroup("Effector "), SerializeField]internal List<Effect> effects;
        [BoxGroup("Effector "), SerializeField]internal List<string> effectsTyping;
    }
}
