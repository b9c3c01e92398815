/*
 * Caches Resources lookups by path so each path is loaded at most once per run, including loads
 * that returned null.
 */
using System.Collections.Generic;
using UnityEngine;

public class OnDemandLoader
{
    private static Dictionary<string, Object> resourceCache = new Dictionary<string, Object>();
    private static Dictionary<string, Object[]> allResourceCache = new Dictionary<string, Object[]>();

    public static T Load<T>(string path) where T : Object {
        T loadedObject = null;
        
        try {
            if (!resourceCache.ContainsKey(path)) {
                resourceCache[path] = Resources.Load<T>(path);
            }

            // The cache is keyed by path alone, so a path first loaded as another type fails this
            // cast and returns null.
            loadedObject = (T)resourceCache[path];
        } catch {
            Debug.LogError($"Cast of{typeof(T)} cannot be done. Path: {path}");
        }

        return loadedObject;
    }

    public static T[] LoadAll<T>(string path) where T : Object {
        if (!allResourceCache.ContainsKey(path)) {
            allResourceCache[path] = Resources.LoadAll<T>(path);
        }

        return (T[])allResourceCache[path];
    }
}
