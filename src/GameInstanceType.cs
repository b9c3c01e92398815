/*
 * Six game instance kinds, numbered in order from Zombie 0 to Base 5.
 */
using UnityEngine;

public enum GameInstanceType
{
    Zombie,
    Fumarole,
    Waves,
    Duo,
    Squad,
    Base,
}
