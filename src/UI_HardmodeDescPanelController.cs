/*
 * A component whose Start and Update have empty bodies.
 */
using UnityEngine;

public class UI_HardmodeDescPanelController : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
