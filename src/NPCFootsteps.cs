/*
 * Plays footstep sounds at a random pitch and clears hit triggers. Both methods are private and
 * nothing in the class calls them; Unity animation events can call methods by name.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class NPCFootsteps : MonoBehaviour
{
    private AudioSource audioSource;
    private Animator anim;

    private void Awake()
    {
        audioSource = GetComponent<AudioSource>();
        anim = GetComponent<Animator>();
    }

    private void PlayFootstep()
    {
        float rndPitch = UnityEngine.Random.Range(0.85f, 1.2f);
        // The pitch stays on the source, so later sounds from it use the same pitch.
        audioSource.pitch = rndPitch;
        audioSource.PlayOneShot(audioSource.clip);
    }

    private void ResetTriggers()
    {
        // Reset everything here just in case it errored in mid-animation
        anim.ResetTrigger("HeadHit");
        anim.ResetTrigger("BodyHit");
    }
}
