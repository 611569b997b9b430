using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reuses deactivated instances of a prefab instead of instantiating and destroying them.
/// </summary>
public static class SimplePool
{
    // Inactive instances, per prefab.
    static Dictionary<GameObject, Stack<GameObject>> pools = new Dictionary<GameObject, Stack<GameObject>>();
    // The prefab each pooled instance was made from.
    static Dictionary<GameObject, GameObject> prefabOf = new Dictionary<GameObject, GameObject>();

    /// <summary>
    /// A reused instance is moved to pos; rot only applies to new ones. Pooled instances destroyed
    /// meanwhile (with their parent, say) are skipped.
    /// </summary>
    public static GameObject Spawn(GameObject prefab, Vector3 pos, Quaternion rot)
    {
        Stack<GameObject> pool;
        if (!pools.TryGetValue(prefab, out pool))
        {
            pool = new Stack<GameObject>();
            pools[prefab] = pool;
        }

        GameObject obj = null;
        while (obj == null && pool.Count > 0)
        {
            obj = pool.Pop();
        }

        if (obj == null)
        {
            obj = GameObject.Instantiate(prefab, pos, rot);
            prefabOf[obj] = prefab;
        }
        else
        {
            obj.transform.position = pos;
            obj.SetActive(true);
        }
        return obj;
    }

    /// <summary>
    /// An instance no pool made is destroyed. Despawning an already despawned instance does
    /// nothing, so a list can despawn all its children, old rows included.
    /// </summary>
    public static void Despawn(GameObject obj)
    {
        GameObject prefab;
        if (!prefabOf.TryGetValue(obj, out prefab))
        {
            GameObject.Destroy(obj);
            return;
        }

        if (obj.activeSelf)
        {
            obj.SetActive(false);
            pools[prefab].Push(obj);
        }
    }
}
