/*
 * Removes its object Delay seconds after Start, either by deactivating it when UseDeactive is set
 * or by destroying it.
 */
using UnityEngine;

public class ObjectDestroyTimer : MonoBehaviour
{

    public bool UseDeactive = false;    
    public float Delay = 3f;

    // Use this for initialization
    void Start () {
        Invoke("DestroyObject", Delay);
    }

    private void DestroyObject() {
        if (UseDeactive) {
            gameObject.SetActive(false);
        } else {
            Destroy(gameObject);
        }
    }
	
}
