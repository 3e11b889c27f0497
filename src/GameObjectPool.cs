/*
 * Keeps a stack of inactive instances of targetPrefab under this object and hands them out on
 * request. GetObject pops one, adding another poolSize batch when the stack is empty, and tracks
 * it as active until Release deactivates it and returns it to the stack; Dispose destroys both
 * idle and active instances.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameObjectPool<T> : MonoBehaviour where T : MonoBehaviour
{
    public int poolSize = 10;
    public T targetPrefab;

    Stack<T> objStack = new Stack<T>();
    List<T> activeObj = new List<T>();

    // Use this for initialization
    void Start()
    {
        Allocate();
    }
	
    public void Allocate()
    {
        for (int i = 0; i < poolSize; i++)
        {
            T t = Instantiate(targetPrefab);
            t.transform.SetParent(transform);
            t.gameObject.SetActive(false);
            objStack.Push(t.GetComponent<T>());
        }
    }

    public virtual T GetObject()
    {
        if(objStack.Count <= 0)
        {
            // This refill adds instances only when poolSize is above zero; otherwise the Pop below
            // has nothing to take.
            Allocate();
        }

        T t = objStack.Pop();
        t.gameObject.SetActive(true);
        activeObj.Add(t);
        return t;
    }

    public void Release(T obj)
    {
        obj.gameObject.SetActive(false);
        activeObj.Remove(obj);
        objStack.Push(obj);
    }

    public void Dispose()
    {
        if (objStack == null || activeObj == null)
            return;

        activeObj.ForEach(delegate (T obj) {
            objStack.Push(obj);
        });

        while (objStack.Count > 0)
        {
            Destroy(objStack.Pop().gameObject);
        }

        activeObj.Clear();
        objStack.Clear();
    }
}
