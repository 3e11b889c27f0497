/*
 * Slides a UI panel sideways by its own scaled width each time Show is called, leftward while
 * IsReveal is false and rightward while it is true. IsReveal flips after each slide, so successive
 * calls alternate direction. Moveable makes calls that arrive mid-slide do nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SideScroller : MonoBehaviour
{
    public bool IsReveal;
    [Range(0.01f, 5.0f)]
    public float MovingSpeed = 1.0f;

    private RectTransform thisRect;
    private float width;
    private bool Moveable = true;

    private Vector3 OriginalPosition;

    // Start is called before the first frame update
    void Start()
    {
        thisRect = GetComponent<RectTransform>();
        Canvas canvas = GameObject.Find("UICanvas").GetComponent<Canvas>();
        // Width is the rect width less 6, scaled into screen units by UICanvas's scale factor.
        // MovingSpeed is then converted from a fraction into units per second: for example, width
        // 400 at scale 1.5 gives 591, and speed 1.0 covers it in one second.
        width = ((thisRect.rect.width - 6.0f) * canvas.scaleFactor);
        MovingSpeed = width * MovingSpeed;
        OriginalPosition = transform.localPosition;
    }

    public void Show()
    {
        StartCoroutine(ieScrollPanel());
    }

    IEnumerator ieScrollPanel()
    {
        if(Moveable)
        {
            Vector3 startPosition = transform.position;
            Moveable = false;
            float movingLength = 0.0f;
            while (movingLength < width)
            {
                if (!IsReveal)
                {
                    transform.position = new Vector3(transform.position.x - MovingSpeed * Time.deltaTime, transform.position.y, transform.position.z);
                }
                else
                {
                    transform.position = new Vector3(transform.position.x + MovingSpeed * Time.deltaTime, transform.position.y, transform.position.z);
                }
                // Distance is accumulated per frame, so the slide lasts about width / MovingSpeed
                // seconds whatever the frame rate.
                movingLength += MovingSpeed * Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }
            // Snapping to startPosition ± width removes the last frame's overshoot, so repeated
            // slides don't drift.
            if (!IsReveal)
            {
                transform.position = new Vector3(startPosition.x - width, startPosition.y, startPosition.z);
            }
            else
            {
                transform.position = new Vector3(startPosition.x + width, startPosition.y, startPosition.z);
            }
            IsReveal = !IsReveal;
            Moveable = true;
        }
        yield return new WaitForEndOfFrame();
    }
}
