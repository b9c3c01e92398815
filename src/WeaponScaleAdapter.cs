using System;
using System.Collections.Generic;
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.Serialization;

[Serializable]
public class WeaponSizeByPlayerSkin
{
    [SerializeField] internal List<WeaponListDataContainer> weaponListDataContainers;

    internal Dictionary<PlayableCharacterSkin, WeaponDataClass> Data = new();

    /// <summary>
    /// Call once: Dictionary.Add throws on a repeated skin, including on a second Init.
    /// </summary>
    public void Init()
    {
        foreach (var dataForData in weaponListDataContainers)
        {
            Data.Add(dataForData.playableCharacterSkin, dataForData.weaponDataClass);
        }
    }
}

public class WeaponScaleAdapter : MonoBehaviour
{
    /// <summary>
    /// Cursor for ViewNext; it wraps to 0 after the last entry.
    /// </summary>
    [SerializeField] private int i = 0;

    public GameObject target;
    public PlayableCharacterSkin targetSkin;
    [SerializeField] internal WeaponSizeByPlayerSkin weaponSizeByPlayerSkin;

    [Button]
    public void CopyCurrentAllTo()
    {
        // List.Find returns null when targetSkin has no entry, and the next line then throws.
        var find = weaponSizeByPlayerSkin.weaponListDataContainers.Find(d => d.playableCharacterSkin == targetSkin);
        var localTransform = find.weaponDataClass.objectWeapon.transform;
        find.weaponDataClass.scale = localTransform.localScale;
        find.weaponDataClass.pos = localTransform.localPosition;
        find.weaponDataClass.rot = localTransform.localRotation.eulerAngles;
    }
    
    [Button]
    public void InitAllTargets()
    {
        foreach (var data in weaponSizeByPlayerSkin.weaponListDataContainers)
        {
            // Points every skin's entry at the same target object.
            data.weaponDataClass.objectWeapon = target;
        }
    }
    
    [Button]
    public void ViewSkin()
    {
        var find = weaponSizeByPlayerSkin.weaponListDataContainers.Find(d => d.playableCharacterSkin == targetSkin);
        var localTransform = find.weaponDataClass.objectWeapon.transform;
        localTransform.localScale = find.weaponDataClass.scale;
        localTransform.localPosition = find.weaponDataClass.pos;
        localTransform.localRotation = Quaternion.Euler(find.weaponDataClass.rot);
    }

    [Button]
    public void ViewNext()
    {
        foreach (var d in weaponSizeByPlayerSkin.weaponListDataContainers)
        {
            d.playableCharacterSkin.DeactivateEditor();
        }
        
        // Applies entry i, then advances. An empty list or a stale i past Count throws here.
        var find = weaponSizeByPlayerSkin.weaponListDataContainers[i];
        targetSkin = find.playableCharacterSkin;
        var localTransform =  find.weaponDataClass.objectWeapon.transform;
        find.playableCharacterSkin.ActivateEditor();
        localTransform.localScale = find.weaponDataClass.scale;
        localTransform.localPosition = find.weaponDataClass.pos;
        localTransform.localRotation = Quaternion.Euler(find.weaponDataClass.rot);
        i++;
        if ((i == weaponSizeByPlayerSkin.weaponListDataContainers.Count))
        {
            i = 0;
        }
        
    }

    [Button]
    public void ZeroCurrentTo()
    {
        var find = weaponSizeByPlayerSkin.weaponListDataContainers.Find(d => d.playableCharacterSkin == targetSkin);
        // Scale is kept; only position and rotation reset.
        find.weaponDataClass.pos = Vector3.zero;
        find.weaponDataClass.rot = Vector3.zero;
        ViewSkin();
    }

    private void Awake()
    {
        weaponSizeByPlayerSkin.Init();
        foreach (var playableCharacterSkin in weaponSizeByPlayerSkin.Data.Keys)
        {
            // Each skin applies its stored transform when it provides init.
            playableCharacterSkin.OnInitProvide += OnInitProvide;
        }
    }

    private void OnInitProvide(PlayableCharacterSkin playableCharacterSkin)
    {
        var dataClass = weaponSizeByPlayerSkin.Data[playableCharacterSkin];
        var localTransform = dataClass.objectWeapon.transform;
        localTransform.localScale = dataClass.scale;
        localTransform.localPosition = dataClass.pos;
        localTransform.localRotation = Quaternion.Euler(dataClass.rot);
    }
}
