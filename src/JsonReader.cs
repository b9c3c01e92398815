/*
 * Empty component whose Start and Update callbacks do nothing.
 */
using UnityEngine;

public class JsonReader : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
    }
}
