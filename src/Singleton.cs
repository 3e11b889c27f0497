/*
 * Gives a component type a static Instance, found by a lazy scene search and cleared on destroy,
 * with optional DontDestroyOnLoad for root objects.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    public bool UseDontDestroyOnLoad = false;

    private static T instance = null;
    public static T Instance
    {
        get
        {
            if( instance == null )
            {
                // A scene search happens only while the cache is null, and it yields null if no
                // active T exists.
                instance = GameObject.FindObjectOfType<T>();
            }

            return instance;
        }
    }

    protected virtual void Start()
    {
        if( UseDontDestroyOnLoad && gameObject.transform.parent == null )
        {
            DontDestroyOnLoad( gameObject );
        }
    }

    void OnDestroy()
    {
        instance = null;
    }

}
