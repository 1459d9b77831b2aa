using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Drakkar;

namespace Drakkar
{
    /// <summary>The prefab held in this field gets a pool in the scene's spawner.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class SpawnableAttribute : Attribute
    {
    }

    /// <summary>Marks a setting that applies to one kind of item only (an inspector aid; order places it).</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class PreferenceSpecificAttribute : Attribute
    {
        public PreferenceSpecificAttribute(int order = 0)
        {
        }
    }
}

/// <summary>
/// The prefab held in this field gets a pool in the scene's spawner, and sub-spawner index is made
/// for it (D_MainSpawner.SubSpawner[index]).
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class SubSpawnableAttribute : Attribute
{
    public readonly int Index;

    public SubSpawnableAttribute(int index = 0)
    {
        Index = index;
    }
}

/// <summary>
/// The scene's spawner (one per scene). At Awake it makes a pool of PoolSize deactivated copies of
/// each prefab in Prefabs (also spawned by its name) and of each prefab held in a [Spawnable] or
/// [SubSpawnable] field of the scene's active objects and of the pooled prefabs themselves (fields
/// of nested serializable classes and arrays included). A spawn takes a free (inactive) copy of the
/// prefab, puts it back under the spawner at the target's position and rotation, activates it and
/// restarts its State_Controller; when every copy is in use the pool grows by one. It gives null only
/// when the prefab has no pool.
/// </summary>
public class D_MainSpawner : MonoBehaviour
{
    public static D_MainSpawner instance;
    public static SubSpawner[] SubSpawner = { new SubSpawner() };

    public GameObject[] Prefabs = new GameObject[0];
    public int PoolSize = 8;

    /// <summary>The object the last spawn through spawn() gave.</summary>
    public Transform tr;

    private readonly Dictionary<GameObject, List<GameObject>> pools = new Dictionary<GameObject, List<GameObject>>();
    private readonly Dictionary<string, GameObject> named = new Dictionary<string, GameObject>();

    public static GameObject spawn(GameObject prefab, Transform at = null)
    {
        GameObject go = instance.Take(prefab, at);
        if (go) instance.tr = go.transform;
        return go;
    }

    public static GameObject spawn(string name, Transform at = null)
    {
        GameObject prefab;
        return instance.named.TryGetValue(name, out prefab) ? spawn(prefab, at) : null;
    }

    private void Awake()
    {
        instance = this;
        SubSpawner = new[] { new SubSpawner() };
        foreach (GameObject prefab in Prefabs) AddPool(prefab);
        foreach (UnityEngine.Object o in FindObjectsOfType(typeof(MonoBehaviour))) ScanFields(o, 0);
    }

    internal GameObject Take(GameObject prefab, Transform at)
    {
        List<GameObject> pool;
        if (!prefab || !pools.TryGetValue(prefab, out pool)) return null;
        foreach (GameObject go in pool)
        {
            if (!go || go.activeSelf) continue;
            Transform t = go.transform;
            t.parent = transform;
            if (at)
            {
                t.position = at.position;
                t.rotation = at.rotation;
            }
            go.SetActive(true);
            State_Controller sc = go.GetComponent<State_Controller>();
            if (sc) sc.Reset();
            return go;
        }
        pool.Add(Copy(prefab));
        return Take(prefab, at);
    }

    // A copy wakes (Awake, OnEnable) when made, as a pool's copies do, then waits switched off.
    private GameObject Copy(GameObject prefab)
    {
        GameObject go = (GameObject)Instantiate(prefab);
        go.transform.parent = transform;
        go.SetActive(false);
        return go;
    }

    private void AddPool(GameObject prefab)
    {
        if (!prefab || pools.ContainsKey(prefab)) return;
        List<GameObject> pool = new List<GameObject>();
        pools[prefab] = pool;
        if (!named.ContainsKey(prefab.name)) named[prefab.name] = prefab;
        for (int i = 0; i < PoolSize; i++) pool.Add(Copy(prefab));
        foreach (MonoBehaviour b in prefab.GetComponentsInChildren<MonoBehaviour>(true)) ScanFields(b, 0);
    }

    // Public fields, as the inspector shows them: GameObjects marked [Spawnable]/[SubSpawnable],
    // and the insides of serializable classes and arrays.
    private void ScanFields(object o, int depth)
    {
        if (depth > 7) return;
        foreach (FieldInfo f in o.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            bool marked = f.IsDefined(typeof(SpawnableAttribute), true);
            SubSpawnableAttribute sub = f.GetCustomAttribute<SubSpawnableAttribute>(true);
            object v = f.GetValue(o);
            if (v is IList && !(v is UnityEngine.Object))
            {
                foreach (object e in (IList)v) ScanValue(e, marked, sub, depth);
            }
            else ScanValue(v, marked, sub, depth);
        }
    }

    private void ScanValue(object v, bool marked, SubSpawnableAttribute sub, int depth)
    {
        GameObject prefab = v as GameObject;
        if (prefab != null)
        {
            if (!marked && sub == null) return;
            AddPool(prefab);
            if (sub != null && SubSpawner.Length <= sub.Index)
            {
                SubSpawner[] grown = new SubSpawner[sub.Index + 1];
                for (int i = 0; i < grown.Length; i++) grown[i] = i < SubSpawner.Length ? SubSpawner[i] : new SubSpawner();
                SubSpawner = grown;
            }
        }
        else if (v != null && !(v is UnityEngine.Object) && !(v is string) && v.GetType().IsClass && v.GetType().IsDefined(typeof(SerializableAttribute), false))
        {
            ScanFields(v, depth + 1);
        }
    }
}

/// <summary>Spawns through the scene's pools like D_MainSpawner.spawn, and keeps what it spawned last.</summary>
public class SubSpawner
{
    /// <summary>The last object spawned here, and its State_Controller (null when it has none).</summary>
    public Transform tr;
    public State_Controller sc;

    public GameObject Spawn(GameObject prefab, Transform at = null)
    {
        GameObject go = D_MainSpawner.instance.Take(prefab, at);
        if (go)
        {
            tr = go.transform;
            sc = go.GetComponent<State_Controller>();
        }
        return go;
    }
}
