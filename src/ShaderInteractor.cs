/*
 * Publishes this object's world position each frame as global shader vector _PositionMoving.
 */
using UnityEngine;

public class ShaderInteractor : MonoBehaviour
{
    void Update()
    {
        Shader.SetGlobalVector("_PositionMoving", transform.position);
    }

}
