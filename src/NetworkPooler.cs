/*
 * Keeps reusable GameObjects per tag so callers can spawn and return objects instead of creating
 * and destroying them. Start fills one queue per configured Pool with inactive children of the
 * pooler. PooledInstantiate takes one from the queue and activates it, and PooledDestroy puts it
 * back, either at once or after a delay through a coroutine. All methods share poolDictionary,
 * which exists only after Start has run, so spawning before then fails.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NetworkPooler : MonoBehaviour
{
    [System.Serializable]
    public class Pool
    {
        public string tag;
        public GameObject prefab;
        public int size;
    }

    /// <summary>
    /// Assigned in Awake, so if several poolers wake, the last one wins.
    /// </summary>
    public static NetworkPooler Instance; // Singleton instance

    public List<Pool> Pools = new List<Pool>();
    public Dictionary<string, Queue<GameObject>> poolDictionary; // public for easier debugging

    private void Awake() {
        Instance = this; // Set the singleton instance
    }

    void Start() {
        poolDictionary = new Dictionary<string, Queue<GameObject>>();

        foreach (Pool pool in Pools) {
            Queue<GameObject> objectPool = new Queue<GameObject>();

            for (int i = 0; i < pool.size; i++) {
                try {
                    GameObject newObject = Instantiate(pool.prefab, transform);
                    newObject.SetActive(false);
                    objectPool.Enqueue(newObject);
                } catch (System.Exception e) {
                    Debug.Log("Error: " + e.Message);
                }
            }
            // A repeated tag makes Add throw, which stops Start before later pools are built.
            poolDictionary.Add(pool.tag, objectPool);
        }
    }

    // Some prefabs have the same name with out (Clone); Should have done this before
    public static string GetBaseName (string name) {
        // Keeps the text before the first parenthesis, so "Rock(Clone)" becomes "Rock".
        return name.Split('(')[0];
    }

    public GameObject PooledInstantiate(string tag, Vector3 position, Quaternion rotation) {
        if (!poolDictionary.ContainsKey(tag)) {
            Debug.LogError("Pool with tag " + tag + " does not exist!");
            return null;
        }

        // An empty queue grows by one fresh, unparented instance of the matching prefab instead of
        // failing.
        if (poolDictionary[tag].Count <= 0) {
            foreach (Pool pool in Pools) {
                if (pool.tag == tag) {
                    GameObject newObject = Instantiate(pool.prefab);
                    poolDictionary[tag].Enqueue(newObject);
                }
            }
        }
        
        if (poolDictionary[tag].Count > 0) {
            GameObject pooledObject = poolDictionary[tag].Dequeue();
            // Unity reports destroyed objects as null, so a queued object destroyed elsewhere
            // falls through to the error log below.
            if (pooledObject != null) {
                pooledObject.SetActive(true);
                // Detached so it moves independently of the pooler until it is returned.
                pooledObject.transform.SetParent(null);
                pooledObject.transform.position = position;
                pooledObject.transform.rotation = rotation;
                return pooledObject;
            }
        }
        
        Debug.LogError("Error retrieving object " + tag + " from the pool.");
        return null;
    }

    // Workaround for some VFX errors
    public GameObject PooledPlayEffect(string effectTag, Vector3 position, Quaternion rotation, float duration) {
        GameObject pooledEffect = PooledInstantiate(effectTag, position, rotation);
        PooledDestroy(effectTag, pooledEffect, duration);
        return pooledEffect;
    }

    // Returns a GameObject to it's original pool
    public void PooledDestroy(string tag, GameObject objectToReuse) {
        PoolDestroyInternal(tag, objectToReuse);
    }

    // Hide an object after a set time
    public void PooledDestroy(string tag, GameObject objectToReuse, float time) {
        StartCoroutine(TimedPoolDestroy(tag, objectToReuse, time));
    }
    IEnumerator TimedPoolDestroy(string tag, GameObject objectToReuse, float time) {
        yield return new WaitForSeconds(time);
        PoolDestroyInternal(tag, objectToReuse);
    }

    void PoolDestroyInternal(string tag, GameObject objectToReuse) {
        if (!poolDictionary.ContainsKey(tag)) {
            Debug.LogError("An error occurred retreiving " + objectToReuse.name + " from pool dictionary " + tag + ", is the tag correct?");
            return;
        }

        // Skipping objects already in the queue stops one instance from being handed out twice
        // when it is returned twice.
        if (!poolDictionary[tag].Contains(objectToReuse)) {
            poolDictionary[tag].Enqueue(objectToReuse);
            objectToReuse.transform.SetParent(transform);
            objectToReuse.SetActive(false);
        }
    }
}
