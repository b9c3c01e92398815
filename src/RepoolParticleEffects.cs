/*
 * Plays any attached AudioSource whenever the effect is enabled. When the particle system reports
 * that it stopped, the object goes back to NetworkPooler under the base name taken from its object
 * name.
 */
using UnityEngine;

public class RepoolParticleEffects : MonoBehaviour
{
    private void OnEnable()
    {
        if (transform.TryGetComponent(out AudioSource source))
        {
            source.Play();
        }
    }

    private void OnParticleSystemStopped()
    {
        var baseName = NetworkPooler.GetBaseName(gameObject.name);
        NetworkPooler.Instance.PooledDestroy(baseName, gameObject);
    }
}
