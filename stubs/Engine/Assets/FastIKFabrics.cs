// Stand-in for the Fast IK asset's FastIKFabrics solver (plain: no members are used, so it solves nothing).
using UnityEngine;

public class FastIKFabrics : MonoBehaviour
{
}
