/*
 * A component whose Start and Update have empty bodies.
 */
using UnityEngine;

public class TouchWait : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
