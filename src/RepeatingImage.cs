/*
 * Scrolls a UI Image's material texture horizontally by speed UV units per second, giving a
 * repeating background when the texture wraps.
 */
using UnityEngine;

public class RepeatingImage : MonoBehaviour
{
    Material thisMaterial;

    public float speed = 1f;

    float deltaTime;

    void Start()
    {
        thisMaterial = GetComponent<UnityEngine.UI.Image>().material;
    }

    void Update()
    {
        deltaTime += Time.deltaTime;
        Vector2 offset = thisMaterial.mainTextureOffset;
        offset.x += speed * Time.deltaTime;
        thisMaterial.mainTextureOffset = offset;


    }
}
