/*
 * Empty MonoBehaviour with no fields or methods.
 */
using UnityEngine;

namespace Util.Mesh
{
    public class MeshColliderDuplicator : MonoBehaviour
    {
    }
}
