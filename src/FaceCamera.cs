/*
 * Billboards the object by copying the main camera's orientation each frame, using the camera
 * cached in Awake.
 */
using UnityEngine;

public class FaceCamera : MonoBehaviour
{
    Camera _Camera;

    public void Awake()
    {
        _Camera = Camera.main;
    }

    void Update()
    {
        transform.rotation = Quaternion.LookRotation(_Camera.transform.forward, _Camera.transform.up);
    }
}
