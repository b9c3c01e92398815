/*
 * Picks which transform parts apply: Position, Rotation, or Both of them.
 */
using UnityEngine;

public enum TransformTarget
{
    Position,
    Rotation,
    Both
}
