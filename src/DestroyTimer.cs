using UnityEngine;

public class DestroyTimer : MonoBehaviour
{
    [Tooltip("The length of time before this gameobject is destroyed")] public float duration = 3.0f;
    private float startTime;

    // Use this for initialization
    void Start()
    {
        startTime = Time.time;
    }

    // Update is called once per frame
    void Update()
    {
        // Time.time is scaled, so a timeScale of 0 halts the countdown.
        if (Time.time - startTime > duration)
        {
            Destroy(gameObject);
        }
    }
}
