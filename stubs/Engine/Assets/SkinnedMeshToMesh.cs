// Stand-in for the VFX asset's SkinnedMeshToMesh sampler (plain: no members are used, so it samples nothing).
using UnityEngine;

public class SkinnedMeshToMesh : MonoBehaviour
{
}
