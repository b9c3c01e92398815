/*
 * Holds scatter prefabs and a density value; Start and Update are empty.
 */
using UnityEngine;

public class Region : MonoBehaviour
{
    public GameObject[] scatterObjects;

    public int density = 20;

    void Start()
    {

    }

    void Update()
    { 
        
    }
}
