/*
 * Asset holding a transform target plus the amplitude and frequency that PerlinNoiseScroller uses
 * for its noise.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "PerlinNoiseData", menuName = "FirstPersonController/Data/PerlinNoiseData", order = 2)]
public class PerlinNoiseData : ScriptableObject
{
    public TransformTarget transformTarget;

    [Space]
    public float amplitude;
    public float frequency;
}
