/*
 * A WorldObject subtype whose own Start and Update are empty.
 */
using UnityEngine;

public class WorldFountain : WorldObject
{
    void Start()
    {

    }

    void Update()
    {
        
    }

}
