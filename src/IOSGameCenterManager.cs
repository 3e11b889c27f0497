/*
 * Component whose Start and Update methods do nothing.
 */
using UnityEngine;

public class IOSGameCenterManager : MonoBehaviour {
    private void Start()
    {
    }

    void Update()
    {
    }
}
