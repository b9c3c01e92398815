/*
 * Removes one bone from the SkinnedMeshRenderer on the same object through a context-menu command.
 * It reparents the bone's children to the bone's parent and puts that parent in the bone's slot in
 * bones, and in rootBone if needed. It then points every vertex weight index that referred to the
 * bone at the parent, and destroys the bone's GameObject. A missing bone, renderer or parent, or a
 * bone absent from bones, logs an error and returns before anything changes.
 */
using System.Collections.Generic;
using UnityEngine;

public class RenameBones : MonoBehaviour
{
    public Transform boneToRemove; // Кістка, яка буде видалена

    [ContextMenu("Remove Bone and Reassign Weights")]
    void RemoveBone()
    {
        if (boneToRemove == null)
        {
            Debug.LogError("Кістка для видалення не задана!");
            return;
        }

        SkinnedMeshRenderer skinnedMeshRenderer = GetComponent<SkinnedMeshRenderer>();
        if (skinnedMeshRenderer == null)
        {
            Debug.LogError("SkinnedMeshRenderer не знайдено!");
            return;
        }

        // Знайдемо ієрархічного батька кістки
        Transform parentBone = boneToRemove.parent;
        if (parentBone == null)
        {
            Debug.LogError("Неможливо видалити кореневу кістку без оновлення rootBone.");
            return;
        }

        // Оновлюємо список кісток
        List<Transform> newBones = new List<Transform>(skinnedMeshRenderer.bones);
        int originalIndex = newBones.IndexOf(boneToRemove);
        if (originalIndex == -1)
        {
            Debug.LogError("Кістка не знайдена у списку bones.");
            return;
        }

        // Children are copied to a list first, because reparenting them while walking the
        // Transform would change the collection being iterated.
        List<Transform> children = new List<Transform>();
        foreach (Transform child in boneToRemove)
        {
            children.Add(child);
        }
        foreach (Transform child in children)
        {
            child.SetParent(parentBone); // Переносимо всіх дітей на ієрархічного батька
        }
        // The parent takes the same slot, so the array length and every other bone's index stay
        // the same, though the parent may now appear twice in bones.
        newBones[originalIndex] = parentBone; // Замінюємо кістку на ієрархічного батька
        skinnedMeshRenderer.bones = newBones.ToArray();

        // Якщо кістка була rootBone, оновлюємо її
        if (skinnedMeshRenderer.rootBone == boneToRemove)
        {
            skinnedMeshRenderer.rootBone = parentBone;
        }

        // Оновлюємо вагові індекси у мешу
        Mesh mesh = skinnedMeshRenderer.sharedMesh;
        // boneWeights returns a copy, so the edited array only takes effect once it is assigned
        // back below; sharedMesh means the change lands on the mesh asset itself.
        BoneWeight[] boneWeights = mesh.boneWeights;

        for (int i = 0; i < boneWeights.Length; i++)
        {
            // IndexOf gives the parent's first slot, for example 2 if it was already listed there
            // while the removed bone sat at 5, so weights on 5 move to 2; otherwise it is
            // originalIndex and the index stays.
            if (boneWeights[i].boneIndex0 == originalIndex)
                boneWeights[i].boneIndex0 = newBones.IndexOf(parentBone);
            if (boneWeights[i].boneIndex1 == originalIndex)
                boneWeights[i].boneIndex1 = newBones.IndexOf(parentBone);
            if (boneWeights[i].boneIndex2 == originalIndex)
                boneWeights[i].boneIndex2 = newBones.IndexOf(parentBone);
            if (boneWeights[i].boneIndex3 == originalIndex)
                boneWeights[i].boneIndex3 = newBones.IndexOf(parentBone);
        }

        mesh.boneWeights = boneWeights;

        // The name is read before DestroyImmediate so the final log can still print it.
        string removedName = boneToRemove.name;

        // Видаляємо кістку
        DestroyImmediate(boneToRemove.gameObject);

        Debug.Log($"Кістка {removedName} видалена, вага перенесена на {parentBone.name}.");
    }
}
