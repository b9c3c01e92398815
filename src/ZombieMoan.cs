/*
 * Picks one clip from sounds at random on start and plays it.
 */
using UnityEngine;

public class ZombieMoan : MonoBehaviour
{
    public AudioSource AudioSource;
    public AudioClip[] sounds;
    private void Start()
    {
        AudioSource = GetComponent<AudioSource>();
        // The integer Random.Range excludes its maximum, so the index runs from 0 to Length-1.
        AudioSource.clip = sounds[Random.Range(0, sounds.Length)];
        AudioSource.Play();
    }
}
