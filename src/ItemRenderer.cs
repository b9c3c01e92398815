/*
 * Publishes the most recently awakened instance through the static Instance property.
 */
using UnityEngine;

public class ItemRenderer : MonoBehaviour
{
    public static ItemRenderer Instance { get; private set; }
    private Shader unlitShader;

    private void Awake()
    {
        Instance = this;
    }

}
