/*
 * Scrolls this renderer's own material texture up and down by at most 0.1 each way, completing one
 * cycle about every 3.14 seconds.
 */
using UnityEngine;

public class PortalEffect : MonoBehaviour
{
    Material mat;

    void Start()
    {
        mat = GetComponent<MeshRenderer>().material;
    }

    void Update()
    {
        mat.mainTextureOffset = new Vector2(0, (Mathf.Sin(Time.time * 2f) / 10f));
    }
}
