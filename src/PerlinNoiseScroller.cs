/*
 * Produces a smoothly drifting 3D offset from Perlin noise; UpdateNoise must run each frame before
 * Noise is read. Random starting offsets keep separate instances out of step.
 */
using UnityEngine;

public class PerlinNoiseScroller
{
    private PerlinNoiseData m_data;
    private Vector3 m_noiseOffset;
    private Vector3 m_noise;
    public Vector3 Noise
    {
        get
        {
            return m_noise;
        }
    }

    public PerlinNoiseScroller(PerlinNoiseData _data)
    {
        this.m_data = _data;

        float _offsetRange = 32f;
        m_noiseOffset.x = Random.Range(0f, _offsetRange);
        m_noiseOffset.y = Random.Range(0f, _offsetRange);
        m_noiseOffset.z = Random.Range(0f, _offsetRange);
    }

    public void UpdateNoise()
    {
        float t = Time.deltaTime * m_data.frequency;
        m_noiseOffset.x += t;
        m_noiseOffset.y += t;
        m_noiseOffset.z += t;

        m_noise.x = Mathf.PerlinNoise(m_noiseOffset.x, 0f);
        m_noise.y = Mathf.PerlinNoise(m_noiseOffset.y, 1f);
        m_noise.z = Mathf.PerlinNoise(m_noiseOffset.z, 2f);

        // Samples lie roughly between 0 and 1, so subtracting 0.5 centres them: a sample of 0.7
        // with amplitude 2 gives 0.4.
        m_noise -= Vector3.one * 0.5f;
        m_noise *= m_data.amplitude;
    }
}
