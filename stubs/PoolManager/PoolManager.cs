// Replaces the PoolManager library: named SpawnPools that hand out despawned instances of a prefab again.
using System.Collections.Generic;
using UnityEngine;

public static class PoolManager
{
    public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
}

public class SpawnPoolsDict : Dictionary<string, SpawnPool>
{
    // For the host: a pool object named "<name>Pool" registered under name; its prefabs are added to pool.prefabs.
    public SpawnPool Create(string poolName)
    {
        SpawnPool pool = new GameObject(poolName + "Pool").AddComponent<SpawnPool>();
        pool.poolName = poolName;
        this[poolName] = pool;
        return pool;
    }
}

public class SpawnPool : MonoBehaviour
{
    public string poolName;
    public Dictionary<string, Transform> prefabs = new Dictionary<string, Transform>();
    private Dictionary<Transform, Transform> prefabOf = new Dictionary<Transform, Transform>();
    private Dictionary<Transform, List<Transform>> despawned = new Dictionary<Transform, List<Transform>>();
    private HashSet<Transform> spawned = new HashSet<Transform>();

    public Transform Spawn(Transform prefab)
    {
        return Spawn(prefab, prefab.position, prefab.rotation);
    }

    public Transform Spawn(Transform prefab, Vector3 pos, Quaternion rot)
    {
        List<Transform> free;
        if (!despawned.TryGetValue(prefab, out free))
            despawned[prefab] = free = new List<Transform>();
        free.RemoveAll(t => t == null); // destroyed while despawned
        Transform inst;
        if (free.Count > 0)
        {
            inst = free[free.Count - 1];
            free.RemoveAt(free.Count - 1);
            inst.position = pos;
            inst.rotation = rot;
        }
        else
        {
            inst = (Transform)Instantiate(prefab, pos, rot);
            prefabOf[inst] = prefab;
        }
        inst.parent = transform;
        spawned.Add(inst);
        inst.gameObject.SetActive(true);
        inst.gameObject.SendMessage("OnSpawned", SendMessageOptions.DontRequireReceiver);
        return inst;
    }

    public void Despawn(Transform instance)
    {
        if (!spawned.Remove(instance))
        {
            Debug.Log("SpawnPool " + poolName + ": " + instance.name + " is not spawned by this pool");
            return;
        }
        instance.gameObject.SendMessage("OnDespawned", SendMessageOptions.DontRequireReceiver);
        instance.gameObject.SetActive(false);
        instance.parent = transform;
        despawned[prefabOf[instance]].Add(instance);
    }
}
