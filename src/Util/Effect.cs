/*
 * Asset that describes a spawnable effect: a prefab, sound names, and whether to destroy the
 * spawned copy and after how many seconds. ChooseRandom draws a uniformly random element through
 * one shared System.Random.
 */
using System.Collections.Generic;
using UnityEngine;
using Weapons;

namespace Util
{
    [CreateAssetMenu(fileName = "Effect", menuName = "Effects/EffectData")]
    public class Effect : ScriptableObject
    {
        private static readonly System.Random RandomSound = new System.Random();

        public List<string> listOfSounds;

        public GameObject effect;

        public bool autoDestroy = true;

        /// <summary>
        /// Seconds; MineEffectorTypingObject multiplies this by 1000 to get a Task.Delay in
        /// milliseconds.
        /// </summary>
        public float liveTime = 1;

        public static T ChooseRandom<T>(List<T> list)
        {
            if (list == null || list.Count == 0)
                throw new System.ArgumentException("The list of sounds in Effect should not be empty");
            // Next(count) returns 0 to count-1, so a list of 3 yields index 0, 1 or 2.
            var randomIndex = RandomSound.Next(list.Count);
            return list[randomIndex];
        }
    }
}
