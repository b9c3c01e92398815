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
            // id is used directly as the index and must be inside the weapons array.
            int randomIndex = id;
            weaponMeshFilter.mesh = weapons[randomIndex].weaponMesh;
            weaponRenderer.material = weapons[randomIndex].weaponMaterial;
        }
    }
    
    [System.Serializable]
    public struct Weapon
    {
        public Mesh weaponMesh;
        public Material weaponMaterial;
    }
}
