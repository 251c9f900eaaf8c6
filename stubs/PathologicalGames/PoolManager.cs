// Stand-in for the PathologicalGames PoolManager object-pooling library, written from the scripts' calls.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    public static class PoolManager
    {
        public static readonly SpawnPools Pools = new SpawnPools();

        internal static void HostTick()
        {
            foreach (SpawnPool pool in Pools.all.Values)
            {
                pool.Tick(Time.deltaTime);
            }
        }

        internal static void HostReset()
        {
            Pools.all.Clear();
        }
    }

    public class SpawnPools
    {
        internal readonly Dictionary<string, SpawnPool> all = new Dictionary<string, SpawnPool>();

        public SpawnPool this[string poolName]
        {
            get
            {
                if (!all.TryGetValue(poolName, out SpawnPool pool))
                {
                    all[poolName] = pool = new SpawnPool();
                }
                return pool;
            }
        }
    }

    public class SpawnPool
    {
        class Entry
        {
            public Transform instance, prefab;
            public bool idle;
            public float despawnIn = -1;
        }

        readonly List<Entry> entries = new List<Entry>();

        public Transform Spawn(Transform prefab, Vector3 pos, Quaternion rot)
        {
            entries.RemoveAll(e => e.instance == null);
            Entry entry = entries.Find(e => e.idle && e.prefab == prefab);
            if (entry == null)
            {
                GameObject clone = (GameObject)Object.Instantiate(prefab.gameObject, pos, rot);
                entry = new Entry { instance = clone.transform, prefab = prefab };
                entries.Add(entry);
                return entry.instance;
            }
            entry.idle = false;
            entry.instance.position = pos;
            entry.instance.rotation = rot;
            entry.instance.gameObject.SetActive(true);
            return entry.instance;
        }

        Entry Of(Transform instance)
        {
            Entry entry = entries.Find(e => ReferenceEquals(e.instance, instance));
            if (entry == null)
            {
                entries.Add(entry = new Entry { instance = instance });
            }
            return entry;
        }

        public void Despawn(Transform instance)
        {
            Entry entry = Of(instance);
            entry.idle = true;
            entry.despawnIn = -1;
            instance.gameObject.SetActive(false);
        }

        public void Despawn(Transform instance, float seconds)
        {
            Of(instance).despawnIn = seconds;
        }

        internal void Tick(float deltaTime)
        {
            entries.RemoveAll(e => e.instance == null);
            foreach (Entry entry in entries.ToArray())
            {
                if (!entry.idle && entry.despawnIn >= 0 && (entry.despawnIn -= deltaTime) <= 0)
                {
                    Despawn(entry.instance);
                }
            }
        }
    }
}
