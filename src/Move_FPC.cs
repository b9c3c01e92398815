using UnityEngine;

public class Move_FPC : MonoBehaviour
{
    [SerializeField]
    private Transform playerHead;

    // Update is called once per frame
    void LateUpdate()
    {
        // Runs in LateUpdate so it follows the head after Update has moved it.
        transform.position = playerHead.transform.position;
    }
}
