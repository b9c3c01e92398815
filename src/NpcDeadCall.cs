/*
 * Gathers the scene's active NPC components on Awake, and when Call runs, calls Dead on each one
 * in list order, one at a time.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.Serialization;

public class NpcDeadCall : MonoBehaviour
{
    [FormerlySerializedAs("Npc")] public List<NPC> npc = new List<NPC>();

    private void Awake()
    {
        npc = FindObjectsOfType<NPC>().ToList();
    }

    [Button]
    public void Call()
    {
        StartCoroutine(DeadProcess());
    }

    public IEnumerator DeadProcess()
    {
        foreach (var _npc in npc)
        {
            // The wait comes before each Dead, so even the first NPC dies 1.5 seconds after Call.
            yield return new WaitForSeconds(1.5f);
            _npc.Dead();
        }
    }
}
