using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pools copies of any prefab under this object. current is the pool of the loaded scene.
/// </summary>
public class ObjectPool : MonoBehaviour
{
    public static ObjectPool current;

    Dictionary<GameObject, List<GameObject>> pooledObjects = new Dictionary<GameObject, List<GameObject>>();

    void Awake()
    {
        current = this;
    }

    /// <summary>
    /// Hands out an inactive copy of the prefab, or a new one when every copy is in use; it is
    /// returned active.
    /// </summary>
    public GameObject GetObject(GameObject prefab)
    {
        List<GameObject> list;
        if (!pooledObjects.TryGetValue(prefab, out list))
        {
            list = new List<GameObject>();
            pooledObjects.Add(prefab, list);
        }

        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].activeSelf == false)
            {
                list[i].SetActive(true);
                return list[i];
            }
        }

        GameObject obj = Instantiate(prefab);
        obj.transform.SetParent(transform);
        list.Add(obj);

        PoolObjectBehaviour poolObject = obj.GetComponent<PoolObjectBehaviour>();
        if (poolObject != null)
        {
            poolObject.SetObjectPool(this);
        }

        obj.SetActive(true);
        return obj;
    }

    public void PoolObject(GameObject obj)
    {
        obj.SetActive(false);
    }
}
