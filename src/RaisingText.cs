/*
 * Floating text effect that shows text, fades its alpha from 1 to 0 over Duration seconds while
 * optionally rising, then destroys its own object.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class RaisingText : MonoBehaviour
{
    private Text TextComponent;
    private float deltaTime = 0f;
    public float Duration = 1f;
    public string text = string.Empty;
    public bool UseRaising = true;
    private Color color;
    IEnumerator Start()
    {
        TextComponent = GetComponent<Text>();

        color = TextComponent.color;
        TextComponent.text = text;

        while (Duration > deltaTime)
        {
            deltaTime += Time.deltaTime;

            if (UseRaising)
            {
                // Moves one world unit per frame, so the rise speed depends on frame rate.
                transform.position += Vector3.up;
            }
            // Alpha is 1 minus elapsed/Duration; with Duration 1 and 0.25 s elapsed, alpha is
            // 0.75.
            TextComponent.color = new Color(color.r, color.g, color.b, 1f - (deltaTime) / Duration);
            
            yield return new WaitForEndOfFrame();
        }
        


        Destroy(gameObject);

    }
}
