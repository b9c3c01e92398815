/*
 * Stateless static helpers for small numeric, string and geometry checks, from bit and range tests
 * to text filtering and picking the nearest active terrain. Each method works only on its
 * arguments, except the terrain lookup, which reads Unity's list of active terrains.
 */
using System;
using TMPro;
using UnityEngine;
using System.Linq;

/// <summary>
/// Class containing a bunch of mics methods used by different classes
/// </summary>
public class Misc
{
    public static bool checkBit(int mask, int bit)
    {
        // Bit 3 of mask 10 (binary 1010) gives 10 & 8 = 8, so true; bit 0 gives 0, so false.
        return ((mask & (1 << bit)) != 0);
    }

    public static int Clamp(int value, int min, int max)
    {
        if (value > max) {
            return max;
        }
        if (value < min) {
            return min;
        }
        return value;
    }

    public static bool VectorInsideCircle(Vector2 circleCenter, int rad, Vector2 vec)
    {
        //Get horizontal range
        float xRange;
        if (vec.x > circleCenter.x)
        {
            xRange = vec.x - circleCenter.x;
        } else
        {
            xRange = circleCenter.x - vec.x;
        }

        //Get Vertical Range
        float yRange;
        if (vec.y > circleCenter.y)
        {
            yRange = vec.y - circleCenter.y;
        }else
        {
            yRange = circleCenter.y - vec.y;
        }

        //Circle formula
        if(Mathf.Sqrt((xRange * xRange) + (yRange * yRange)) < rad) {
            // Reached only when the distance is strictly below rad, so with centre (0,0), rad 5
            // and point (3,4) the distance is 5 and the method returns false.
            return true;
        }

        //Otherwise return false
        return false;
    }

    public static string uppercaseFirst(string s) {
        if (string.IsNullOrEmpty(s)) { return string.Empty; }
        // Only the first character changes, so "hello" becomes "Hello" and the rest keeps its
        // case.
        return string.Concat(char.ToUpper(s[0]), s.Substring(1));
    }

    public static bool charAllowedInChatMessage(char c) {
        if (c >= 'a' && c <= 'z') { return true; }
        if (c >= 'A' && c <= 'Z') { return true; }
        if (c >= '0' && c <= '9') { return true; }

        // Apart from ASCII letters and digits, only these five punctuation marks pass; accented
        // letters, newlines and other symbols are rejected.
        switch(c) {
            case ' ':
            case '-':
            case '/':
            case '\'':
            case '"':
                return true;
            default:
                return false;
        }
    }

    private static string UppercaseFirst(string s)
    {
        if (string.IsNullOrEmpty(s)) { return string.Empty; }
        return string.Concat(char.ToUpper(s[0]), s.Substring(1));
    }

    public static Terrain GetClosestCurrentTerrain(Vector3 entityPos)
    {
        Terrain[] terrains = Terrain.activeTerrains;
        if (terrains.Length < 1)
        {
            return null;
        }
        // Distance is measured to each terrain's horizontal centre, with y set to the entity's own
        // height so only x and z count.
        Vector3 terrainPos = new Vector3(terrains[0].transform.position.x + terrains[0].terrainData.size.x / 2, entityPos.y,
            terrains[0].transform.position.z + terrains[0].terrainData.size.z / 2);
        var min = (terrainPos - entityPos).sqrMagnitude;
        var minID = 0;
        // The loop starts again at index 0, which already seeded min, and strict < keeps the
        // earliest terrain on ties.
        for (var i = 0; i < terrains.Length; i++)
        {
            terrainPos = new Vector3(terrains[i].transform.position.x + terrains[i].terrainData.size.x / 2, entityPos.y,
                terrains[i].transform.position.z + terrains[i].terrainData.size.z / 2);
            var dist = (terrainPos - entityPos).sqrMagnitude;
            if (dist < min)
            {
                min = dist;
                minID = i;
            }
        }

        return terrains[minID];
    }
}
