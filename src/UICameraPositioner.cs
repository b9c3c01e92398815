/*
 * Moves the camera that renders the player model between fixed local positions. It does nothing
 * while the character select canvas is open. With weapon data, it slides toward the alive
 * position, or toward one of two dead positions chosen by sword or other weapons, at 5 units per
 * second. Without weapon data it snaps to the alive position.
 */
using UnityEngine;

public class UICameraPositioner : MonoBehaviour
{
    [SerializeField]
    private Transform uiCameraTransform;

    private PlayerUIRenderer uiCamera;

    readonly Vector3 alivePosition = new Vector3(1f, 1.5f, 2);
    readonly Vector3 deadPosition = new Vector3(2f, 1.5f, 3.66f);
    readonly Vector3 meleeDeadPosition = new Vector3(1.2f, 1.5f, 1.14f);
    
    readonly Vector3 characterSelectPosition = new Vector3(1.206f, 1.214f, 1.895f);
    
    void Awake()
    {
        uiCamera = uiCameraTransform.GetComponent<PlayerUIRenderer>();
    }
    
    void Update()
    {
        if (uiCamera.CharacterSelectCanvasOpen())
        {
            return;
        }
        
        // check if the character in the scene has switched weapon type first instead of player type
        var weaponData = Player.Instance.GetWeaponData();
        if (weaponData != null)
        {
            var destination = Player.Instance.IsAlive() 
                ? alivePosition 
                : weaponData.weaponType == Weapon.WEAPON_TYPE.SWORD ? meleeDeadPosition : deadPosition;
            
            // From alive to the non-sword dead position is about 1.94 units, so the move takes
            // roughly 0.39 s.
            uiCameraTransform.localPosition = Vector3.MoveTowards(uiCameraTransform.localPosition, 
                destination, 
                5f * Time.deltaTime);
        }
        else
        {
            uiCameraTransform.localPosition = alivePosition;
        }
    }

    public PlayerUIRenderer GetPlayerRenderer()
    {
        return uiCamera;
    }

    public Transform GetPlayerRenderCameraTransform()
    {
        return uiCameraTransform;
    }
}
