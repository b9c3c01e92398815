/*
 * Defines a MonoBehaviour that adds no fields, methods or behavior.
 */
using UnityEngine;

public class SplitByUV : MonoBehaviour
{
    
}
