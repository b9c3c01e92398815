/*
 * Plays music through one AudioSource on this object and sound effects through a pool of inactive
 * AudioSource copies made at startup. Awake publishes the static Instance and takes the music
 * source, and Start fills the pool. Each effect call takes the first inactive pooled source, sets
 * its mixer group, clip, pitch and spatial settings, then activates and plays it. When every
 * pooled source is active, the call does nothing. DisableSource hands a source back to the pool by
 * stopping and deactivating it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public class AudioManager : MonoBehaviour
{
    [SerializeField] private AudioMixerGroup sfxMixer;
    [SerializeField] private AudioMixerGroup musicMixer;

    private AudioSource audioSource;
    private GameObject audioObject;

    /// <summary>
    /// Start fills this with amountToPool inactive instances of sourceToPool. A pooled source
    /// counts as free exactly while its GameObject is inactive.
    /// </summary>
    public List<AudioSource> pooledSources;
    public AudioSource sourceToPool;
    public int amountToPool;

    public static AudioManager Instance { get; private set; }

    private void Awake()
    {
        Instance = this;
        audioSource = GetComponent<AudioSource>();
    }

    private void Start()
    {
        pooledSources = new List<AudioSource>();

        AudioSource source;
        for (int i = 0; i < amountToPool; i++)
        {
            source = Instantiate(sourceToPool);
            source.gameObject.SetActive(false);
            pooledSources.Add(source);
        }
    }

    public AudioSource GetPooledSource()
    {
        // Linear scan that returns the first free source. Null means all sources are in use, and
        // every caller here checks for it.
        for (int i = 0; i < amountToPool; i++)
        {
            if (!pooledSources[i].gameObject.activeInHierarchy)
            {
                return pooledSources[i];
            }
        }

        return null;
    }

    public void playSong(string songTitle, bool loop)
    {
        if (songTitle == "")
            audioSource.Stop();

        audioSource.outputAudioMixerGroup = musicMixer;
        // Clips load by path under Music/, so a songTitle of "Theme" loads Music/Theme.
        audioSource.clip = OnDemandLoader.Load<AudioClip>("Music/" + songTitle);
        audioSource.loop = loop;
        audioSource.Play();
    }

    public void stopSong()
    {
        audioSource.clip = null;
        audioSource.Stop();
    }

    public void playSound(string sound, float pitch = 1)
    {
        AudioSource source = GetPooledSource();

        if (source != null)
        {
            source.outputAudioMixerGroup = sfxMixer;
            source.transform.position = transform.position;
            source.clip = OnDemandLoader.Load<AudioClip>("Music/Sounds/" + sound);
            source.pitch = pitch;
            // Plays flat in 2D at the manager's own position, which undoes any 3D settings a
            // previous playSound3D call left on this pooled source.
            source.spatialBlend = 0;
            source.spread = 0;

            source.gameObject.SetActive(true);
            source.Play();
        }
    }

    public void PlayOneShotSound(string sound, float pitch = 1)
    {
        AudioSource source = GetPooledSource();

        if (source != null)
        {
            source.outputAudioMixerGroup = sfxMixer;
            source.transform.position = transform.position;
            source.clip = OnDemandLoader.Load<AudioClip>("Music/Sounds/" + sound);
            source.pitch = pitch;
            source.spatialBlend = 0;
            source.spread = 0;

            source.gameObject.SetActive(true);
            source.PlayOneShot(source.clip);
        }
    }

    public void playSound3D(string sound, Vector3 position, float pitch = 1)
    {
        AudioSource source = GetPooledSource();

        if (source != null)
        {
            source.outputAudioMixerGroup = sfxMixer;

            source.transform.position = position;

            source.clip = OnDemandLoader.Load<AudioClip>("Music/Sounds/" + sound);

            // Only the "rocket_explosion" clip gets linear rolloff. Every other sound uses
            // logarithmic rolloff, and both use minDistance 3 and maxDistance 500.
            bool rocketSound = sound == "rocket_explosion";

            source.pitch = pitch;
            source.spatialBlend = 1;
            source.spread = 1;
            source.rolloffMode = rocketSound ? AudioRolloffMode.Linear : AudioRolloffMode.Logarithmic;
            source.minDistance = 3f;
            source.maxDistance = 500f;

            source.gameObject.SetActive(true);
            source.Play();
        }
    }

    public void PlaySound(AudioClip clip, float pitch = 1f)
    {
        AudioSource source = GetPooledSource();

        if (source != null)
        {
            // Leaves position, spatialBlend and spread untouched, relying on DisableSource having
            // set spatialBlend back to 0 when the source was returned.
            source.outputAudioMixerGroup = sfxMixer;
            source.clip = clip;
            source.pitch = pitch;
            source.gameObject.SetActive(true);
            source.PlayOneShot(clip);
        }
    }

    public void DisableSource(AudioSource source)
    {
        source.Stop();
        source.clip = null;
        source.spatialBlend = 0; //sounds played as 2d when they are put back into pool
        // Parks the source at the manager's position before it is deactivated.
        source.transform.position = Instance.transform.position;
        source.gameObject.SetActive(false); //removes from active game hierarchy
    }
}
