/*
 * Stores a local scale, position and rotation for a weapon object for each character skin, and
 * applies the matching set when a skin raises OnInitProvide. Awake builds a skin-keyed dictionary
 * from the serialized list and subscribes to each skin's event. NaughtyAttributes inspector
 * buttons let an editor user copy the current transform into the entry for targetSkin, point every
 * entry at one target object, preview a skin, step through skins, or zero an entry's position and
 * rotation.
 */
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
    /// Must run only once: Dictionary.Add throws on a skin already present, so duplicate skins in
    /// the list or a second call both fail.
    /// </summary>
    public void Init()
    {
        foreach (var container in weaponListDataContainers)
        {
            Data.Add(container.playableCharacterSkin, container.weaponDataClass);
        }
    }
}

public class WeaponScaleAdapter : MonoBehaviour
{
    /// <summary>
    /// Index of the entry ViewNext shows next. It wraps to 0 after the last entry.
    /// </summary>
    [SerializeField] private int i = 0;

    public GameObject target;
    public PlayableCharacterSkin targetSkin;
    [SerializeField] internal WeaponSizeByPlayerSkin weaponSizeByPlayerSkin;

    [Button]
    public void CopyCurrentAllTo()
    {
        // Find returns null when no entry has targetSkin, and the next line then throws.
        var entry = weaponSizeByPlayerSkin.weaponListDataContainers.Find(d => d.playableCharacterSkin == targetSkin);
        var localTransform = entry.weaponDataClass.objectWeapon.transform;
        entry.weaponDataClass.scale = localTransform.localScale;
        entry.weaponDataClass.pos = localTransform.localPosition;
        entry.weaponDataClass.rot = localTransform.localRotation.eulerAngles;
    }
    
    [Button]
    public void InitAllTargets()
    {
        foreach (var data in weaponSizeByPlayerSkin.weaponListDataContainers)
        {
            // Makes every skin's entry drive the same target object.
            data.weaponDataClass.objectWeapon = target;
        }
    }
    
    [Button]
    public void ViewSkin()
    {
        var entry = weaponSizeByPlayerSkin.weaponListDataContainers.Find(d => d.playableCharacterSkin == targetSkin);
        var localTransform = entry.weaponDataClass.objectWeapon.transform;
        localTransform.localScale = entry.weaponDataClass.scale;
        localTransform.localPosition = entry.weaponDataClass.pos;
        localTransform.localRotation = Quaternion.Euler(entry.weaponDataClass.rot);
    }

    [Button]
    public void ViewNext()
    {
        // Deactivates every skin before activating the chosen one, so only one is shown in the
        // editor.
        foreach (var d in weaponSizeByPlayerSkin.weaponListDataContainers)
        {
            d.playableCharacterSkin.DeactivateEditor();
        }
        
        var entry = weaponSizeByPlayerSkin.weaponListDataContainers[i];
        targetSkin = entry.playableCharacterSkin;
        var localTransform =  entry.weaponDataClass.objectWeapon.transform;
        entry.playableCharacterSkin.ActivateEditor();
        localTransform.localScale = entry.weaponDataClass.scale;
        localTransform.localPosition = entry.weaponDataClass.pos;
        localTransform.localRotation = Quaternion.Euler(entry.weaponDataClass.rot);
        i++;
        // Example: with three entries, i goes 0, 1, 2 and then back to 0.
        if ((i == weaponSizeByPlayerSkin.weaponListDataContainers.Count))
        {
            i = 0;
        }
        
    }

    [Button]
    public void ZeroCurrentTo()
    {
        var entry = weaponSizeByPlayerSkin.weaponListDataContainers.Find(d => d.playableCharacterSkin == targetSkin);
        // Scale is kept. ViewSkin then applies the zeroed values to the object.
        entry.weaponDataClass.pos = Vector3.zero;
        entry.weaponDataClass.rot = Vector3.zero;
        ViewSkin();
    }

    private void Awake()
    {
        weaponSizeByPlayerSkin.Init();
        // Only skins in the dictionary are subscribed, so the handler's lookup below finds each
        // one.
        foreach (var playableCharacterSkin in weaponSizeByPlayerSkin.Data.Keys)
        {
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
