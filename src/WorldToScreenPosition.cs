using UnityEngine;

/// <summary>
/// Places this object at the target's screen-pixel position every frame. Needs Camera.main and an
/// assigned target.
/// </summary>
public class WorldToScreenPosition : MonoBehaviour {
    public GameObject TargetWorldObject;

	// Update is called once per frame
	void Update () {
        transform.position = Camera.main.WorldToScreenPoint(TargetWorldObject.transform.position);
    }
}
