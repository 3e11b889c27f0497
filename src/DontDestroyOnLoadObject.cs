/*
 * Keeps its object alive across scene loads. When another DontDestroyOnLoadObject with the same
 * object name already exists, the newly awakened copy destroys itself.
 */
using UnityEngine;

public class DontDestroyOnLoadObject : MonoBehaviour
{
    void Awake()
    {
        DontDestroyOnLoad(this.gameObject);

        if (FindObjectsOfType<DontDestroyOnLoadObject>() != null)
        {
            DontDestroyOnLoadObject[] objects = FindObjectsOfType<DontDestroyOnLoadObject>();
            for (int i = 0; i < objects.Length; i++)
            {
                if(objects[i].gameObject.GetInstanceID() != this.gameObject.GetInstanceID() && objects[i].name == this.name)
                {
                    Destroy(this.gameObject);
                }
            }
        }
    }
}
