using UnityEngine;

public class ObjectRotate : MonoBehaviour {

    public float speed = 1f;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {

        // Speed is in degrees per frame, so the spin rate follows the frame rate.
        transform.Rotate(Vector3.forward * speed);
	}
}
