/*
 * Reuses prefab instances instead of creating them on demand. On Awake, each PoolSystem builds
 * size inactive copies of its prefab as children. It then registers itself in the static
 * PoolDictionary under the int value of its PoolMap type. Callers look a pool up with GetInstance,
 * take an item with GetObject, which activates it, and hand it back with ReturnObjectToPool, which
 * only deactivates it. An item counts as free purely by its active flag.
 */
using System.Collections.Generic;
using UnityEngine;

public class PoolDictionary
{
    private static readonly Dictionary<int, PoolSystem> _Instances = new Dictionary<int, PoolSystem>();
    static object syncLock = new object();


    public static PoolSystem GetInstance(int key)
    {
        PoolSystem instance;
        lock (syncLock)
        {
            _Instances.TryGetValue(key, out instance);
        }
        return instance;
    }

    public static void AddPool(int key, PoolSystem pool)
    {
        PoolSystem instance;
        if (_Instances.TryGetValue(key, out instance))
        {
            // Registering the same pool again under its key changes nothing.
            if (instance.Equals(pool))
            {
                return;
            }
            // A different pool already under this key clears every registered pool, not just this
            // key, before the new one is added.
            Reset();
        }

        _Instances.Add(key, pool);
    }

    public static void RemovePool (int key)
    {
        _Instances.Remove(key);
    }



    public static void Reset()
    {
        _Instances.Clear();
    }
}

public class PoolSystem : MonoBehaviour
{
    [SerializeField]
    private int size;
    [SerializeField]
    private GameObject objType;
    [SerializeField]
    private PoolMap poolType;
    public PoolMap PoolType { get { return poolType; } }

    readonly List<GameObject> list = new List<GameObject>();
    int next = 0;
    public List<GameObject> GetList { get { return list; } }

    private void Awake()
    {
        DontDestroyOnLoad (this.gameObject);
        InitializePool();
    }

    public GameObject GetObject(GameObject caller)
    {
        GameObject item = null;

        // Visits every slot once, starting after next and wrapping around. There is no break, so
        // item ends as the last inactive slot visited. For example, with count 4 and next 0, it
        // checks slots 1, 2, 3, 0; if 1 and 3 are free, it returns slot 3.
        for (int i = 0; i < list.Count; i++)
        {
            next = ++next % list.Count;
            if (list[next].activeSelf)
            {
                continue;
            }

            item = list[next];
        }

        // Reached when every item is active or the list is empty; the pool then grows by one.
        if (item == null)
        {
            Debug.LogWarning("Pool limit reached! Find how it happened and fix it please. (just instantiated a new one to keep things running)");
            item = AddPoolItem();
        }

        item.SetActive(true);
        return item;
    }

    public void ReturnObjectToPool(GameObject obj)
    {
        obj.SetActive(false);
    }

    public void ResetPool()
    {
        for (int i = list.Count-1; i >= 0 ; i--)
        {
            GameObject item = list[i];
            item.SetActive(false);
        }
    }

    void InitializePool()
    {
        for (int i = 0; i < size; i++)
        {
            AddPoolItem();
        }

        PoolDictionary.AddPool((int)poolType, this);
    }

    GameObject AddPoolItem() //Only for creating back pool instances or for i initial instantiation
    {
        GameObject item = Instantiate(objType);
        item.transform.parent = transform;
        item.SetActive(false);
        list.Add(item);
        return item;
    }

    public void ClearPool()
    {
        // Walks backwards so RemoveAt never shifts an index still to be visited; the pool stays
        // registered in PoolDictionary.
        for (int i = list.Count-1; i >= 0 ; i--)
        {
            GameObject item = list[i];
            list.RemoveAt(i);
            Destroy(item);
        }
    }


}
