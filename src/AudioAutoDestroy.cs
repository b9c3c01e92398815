/*
 * Each frame, once this object's AudioSource is no longer playing, hands it to AudioManager's
 * DisableSource.
 */
using UnityEngine;

public class AudioAutoDestroy : MonoBehaviour
{
    private AudioSource audioSource;

    private void Awake()
    {
        audioSource = GetComponent<AudioSource>();
    }

    private void Update()
    {
        if (!audioSource.isPlaying)
        {
            AudioManager.Instance.DisableSource(audioSource);
        }
    }
}
