/*
 * Inspector Play button that passes the Music name to AudioManager.Instance.playSong; any
 * exception, such as a missing instance, is swallowed.
 */
using System;
using NaughtyAttributes;
using UnityEngine;

namespace Util
{
    public class MusicPlayRuntimeButton : MonoBehaviour
    {
        public string Music;
        
        [Button("Play")]
        public void Play()
        {
            try
            {
                AudioManager.Instance.playSong(Music, true);
            }
            catch (Exception)
            {
                // Do nothing
            }
        }
    }
}
