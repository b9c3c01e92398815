/*
 * On wake, reads the third underscore-separated part of the parent object's name as an integer
 * index, then at Start loads the Weapon asset at "config/<index>".
 */
using TMPro;
using UnityEngine;


public class ReadCostValue : MonoBehaviour 
{
    private Weapon weaponSO;
    private int index;
    private TextMeshPro thisText;

    void Awake()
    {
        index = int.Parse(transform.parent.name.Split('_')[2]);
        thisText = GetComponent<TextMeshPro>();
    }

    private void Start()
    {
        weaponSO = OnDemandLoader.Load<Weapon>("config/" + index.ToString());
    }

}
