/*
 * Holds the character's edge color and the gradient that CellBehaviour.Update steps through at
 * gradientSpeed per second.
 */
using UnityEngine;

public class CharacterProperty : MonoBehaviour
{
    public Gradient gradientColor;
    public float gradientPosition = 0.0f;
    public Color characterColor = Color.white;

    [Range(0.01f, 1.0f)]
    public float gradientSpeed = 0.5f;

    void Start()
    {

    }

    void Update()
    {

    }
}
