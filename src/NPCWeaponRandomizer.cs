/*
 * Swaps the weapon mesh and material to the entry picked by index, and ignores the call when
 * hasWeapon is off.
 */
using UnityEngine;

public class NPCWeaponRandomizer : MonoBehaviour
{
    [SerializeField]private bool hasWeapon;
    [SerializeField] private MeshFilter weaponMeshFilter;
    [SerializeField]private MeshRenderer weaponRenderer;
    [SerializeField]private Weapon[] weapons;

    public void SetWeapon(int id)
    {
        if (hasWeapon)
        {
            // id has to be a valid index into weapons.
            weaponMeshFilter.mesh = weapons[id].weaponMesh;
            weaponRenderer.material = weapons[id].weaponMaterial;
        }
    }
    
    [System.Serializable]
    public struct Weapon
    {
        public Mesh weaponMesh;
        public Material weaponMaterial;
    }
}
