/*
 * Plays one of three attack clips or a bullet clip as a one-shot on the object's AudioSource. The
 * public methods take no arguments, so they can be called from animation events or from other
 * scripts.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class NPCAquaGuardSoundPlay : MonoBehaviour
{
    public AudioSource audioSourceAttack;
    public AudioClip Attack_A;
    public AudioClip Attack_B;
    public AudioClip Attack_C;
    public AudioClip BulletSoud;

    private Animator anim;

    private void Awake()
    {
        // RequireComponent makes sure this lookup finds an AudioSource.
        audioSourceAttack = GetComponent<AudioSource>();
        anim = GetComponent<Animator>();
    }

    public void PlayA()
    {
        float rndPitch = UnityEngine.Random.Range(0.85f, 1.2f);
        Play(Attack_A, rndPitch);
    }

    public void PlayB()
    {
        float rndPitch = UnityEngine.Random.Range(0.85f, 1.2f);
        Play(Attack_B, rndPitch);
    }
    
    public void PlayC()
    {
        float rndPitch = UnityEngine.Random.Range(0.85f, 1.2f);
        Play(Attack_C, rndPitch);
    }

    public void PlayBullet()
    {
        Play(BulletSoud);
    }

    private void Play(AudioClip clip, float randPitch=0f)
    {
        // PlayOneShot lets the clip overlap sounds already playing on the same source instead of
        // cutting them off.
        audioSourceAttack.PlayOneShot(clip);
    }
}
