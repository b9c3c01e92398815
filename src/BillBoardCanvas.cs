/*
 * Each frame, rotates the object to match the main camera's orientation, which is cached once in
 * Awake, so it faces the view plane.
 */
using UnityEngine;

public class BillBoardCanvas : MonoBehaviour
{
    Camera camera;
    void Awake()
    {
        this.camera = Camera.main;
    }
    void Update()
    {
        transform.LookAt(transform.position + camera.transform.rotation * Vector3.forward, camera.transform.rotation * Vector3.up);
    }
}
