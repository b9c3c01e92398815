/*
 * Plays a dissolve death for an NPC. When the NPC raises OnDead, it disables the stored colliders,
 * then plays the "D" animator state, shows the VisualEffect and, over 300 steps, raises two shader
 * floats on a fresh copy of instancePreset. Alongside, BakeProcess repeatedly bakes the skinned
 * mesh's current pose and hands its vertex positions to the effect's "Mesh" property. The copied
 * material and latest baked mesh are kept in fields so OnDestroy can release them.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.VFX;

public class UpdateMesh : MonoBehaviour
{
    public Animator skinnedMeshAnimator;
    public SkinnedMeshRenderer skinnedMesh;
    public VisualEffect effect;
    public NPC Npc;

    [SerializeField] private List<Collider> colliders = new List<Collider>();
    
    public Shader instanceDisable;
    public Material instancePreset;
    
    private Material _materialInstance;
    private Mesh _soulMesh;

    public void Start()
    {
        // Npc must be assigned before Start runs, or this line throws.
        Npc.OnDead += NpcOnOnDead;
    }

    private void NpcOnOnDead()
    {
        foreach (var col in colliders)
        {
            col.enabled = false;
        }
        
        DeadStart();
    }

    public IEnumerator BakeProcess()
    {
        // 300 bakes 0.15 s apart span at least 45 seconds, while the dissolve loop below takes
        // about 6.
        for (int i = 0; i < 300; i++)
        {
            yield return new WaitForSeconds(0.15f);
            SetSoulMesh(skinnedMesh, effect);
        }
    }

    public IEnumerator DeadProcess()
    {
        skinnedMeshAnimator.Play("D");
        effect.gameObject.SetActive(true);
        var t = 0f;

        SetSoulMesh(skinnedMesh, effect);
        StartCoroutine(BakeProcess());

        for (int i = 0; i < 300; i++)
        {
            // progress runs from 0 to 299/300 and never reaches 1; upper leads by 0.018, e.g.
            // i=150 gives 0.5 and 0.518, and near the end upper clamps to 1.
            float progress = (float)i / 300;
            progress = Mathf.Clamp01(progress);

            float upper = Mathf.Clamp01(progress + 0.018f);
            
            yield return new WaitForSeconds(0.02f);

            skinnedMesh.material.SetFloat(DAmount, progress);
            skinnedMesh.material.SetFloat(DWight, upper);

            t += Time.fixedDeltaTime;
        }

        effect.gameObject.SetActive(false);
    }

    public void SetSoulMesh(SkinnedMeshRenderer skinnedMesh, VisualEffect effect)
    {
        // Only vertex positions are copied into a new mesh without triangles, and the temporary
        // bake is destroyed at once.
        Mesh mesh = new Mesh();
        skinnedMesh.BakeMesh(mesh);
        Vector3[] vertices = mesh.vertices;
        Destroy(mesh);

        Mesh meshCopy = new Mesh();
        meshCopy.vertices = vertices;

        effect.SetMesh("Mesh", meshCopy);
        // The effect now holds the new copy, so the one from the bake before is released.
        if (_soulMesh != null) Destroy(_soulMesh);
        _soulMesh = meshCopy;
    }

    [Button]
    public void FindColl()
    {
        // Takes colliders from the parent object and its active children, so this object needs a
        // parent.
        colliders = transform.parent.gameObject.GetComponentsInChildren<Collider>().ToList();
    }
    
    private void OnDestroy()
    {
        // Releases the dissolve's own material and soul mesh with the character.
        if (_materialInstance != null) Destroy(_materialInstance);
        if (_soulMesh != null) Destroy(_soulMesh);
    }

    [Button]
    public void DeadStart()
    {
        // A new material from the preset keeps the shader changes on this renderer only, and the
        // field lets OnDestroy release it.
        _materialInstance = new Material(instancePreset);
        skinnedMesh.material = _materialInstance;
        StartCoroutine(DeadProcess());
    }

    /// <summary>
    /// Depth-first: each child is checked, then its whole subtree, before the next sibling; the
    /// first match wins.
    /// </summary>
    Transform FindDeepChildByName(Transform parent, string name)
    {
        foreach (Transform child in parent)
        {
            if (child.name == name)
            {
                return child;
            }

            Transform found = FindDeepChildByName(child, name);
            if (found != null)
            {
                return found;
            }
        }

        return null;  // Якщо не знайшли
    }
    
    /// <summary>
    /// IDs are looked up once; progress is written to DAmount and upper to DWight.
    /// </summary>
    private static readonly int DAmount = Shader.PropertyToID("Vector1_393c81c15f434c19bf41187f07e7d7a4");
    private static readonly int DWight = Shader.PropertyToID("Vector1_d7d572e8425e4147a2fd14f9c31724fc");

}
