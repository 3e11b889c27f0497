/*
 * Returns its GameObject to an ObjectPool, either when Pooling is called or AutoPoolingDelay
 * seconds after each enable if AutoPooling is set. SetObjectPool must run before Pooling.
 */
using UnityEngine;

public class PoolObjectBehaviour : MonoBehaviour
{
    public bool AutoPooling = false;
    public float AutoPoolingDelay = 2f;

    private ObjectPool pool;

    void OnEnable()
    {
        if( AutoPooling == true )
        {
            Invoke("Pooling", AutoPoolingDelay);
        }
    }

    public void SetObjectPool(ObjectPool _pool)
    {
        pool = _pool;
    }

    public void Pooling()
    {
        pool.PoolObject( gameObject );
    }



}
