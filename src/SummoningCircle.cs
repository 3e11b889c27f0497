/*
 * Each frame rotates CircleObjects[i] around z by speed[i] degrees per second, so speed needs one
 * entry per object.
 */
using UnityEngine;

public class SummoningCircle : MonoBehaviour
{

    public GameObject[] CircleObjects;
    public float[] speed;

    // Update is called once per frame
    void Update()
    {
        for (int i = 0; i < CircleObjects.Length; i++)
        {
            CircleObjects[i].transform.Rotate(Vector3.forward * speed[i] * Time.deltaTime);
        }
    }
}
