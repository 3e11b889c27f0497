/*
 * Scrolls the texture offset of its renderer's material in one of two ways. It either drifts in a
 * random unit direction re-rolled every directionDurationTime seconds, or tracks the object's
 * world X.
 */
using System;
using UnityEngine;

public class BG_Back : MonoBehaviour
{
    float deltaTime;
    public float speed = 1.0f;
    public Color color = Color.white;
    public float directionDurationTime = 5;

    public Vector2 curVector;

    Material thisMaterial;

    public bool isIndependent = false;

    public bool UseRandomDirectionChange = true;

    // Use this for initialization
    void Start ()
    {
        // Seeding with the full duration makes a direction get rolled on the second Update instead
        // of after a whole period.
        deltaTime = directionDurationTime;

        thisMaterial = GetComponent<Renderer>().material;
        thisMaterial.color = color;
    }

    // Update is called once per frame
    void Update ()
    {
		
        if(UseRandomDirectionChange)
        {
            if (deltaTime > directionDurationTime)
            {
                deltaTime = 0;
                curVector = new Vector2(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f));
                curVector.Normalize();
            }
        }
        else
        {

        }

        deltaTime += Time.deltaTime;

        Vector2 targetPos = thisMaterial.mainTextureOffset;

        if (isIndependent) {
            targetPos.x += curVector.x * speed * Time.deltaTime;
            targetPos.y += curVector.y * speed * Time.deltaTime;
        } else {
            // Offset X is position divided by scale and speed: at x 10, scale 2 and speed 1 the
            // offset is 5.
            targetPos.x = transform.position.x / transform.localScale.x / speed;
        }

        thisMaterial.mainTextureOffset = targetPos;
    }
}
