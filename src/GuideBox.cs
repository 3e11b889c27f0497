/*
 * Blinks an Image by toggling its enabled flag from a coroutine, and leaves the image visible
 * whenever blinking stops.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class GuideBox : MonoBehaviour {
    public bool IsTwinkle = false;
    public Image boxImage;
    IEnumerator ieTwinkle;
    public float twinkleSpeed = 1.0f;
	// Use this for initialization
	void Start ()
    {
        if (IsTwinkle)
            StartTwinkle();
    }

    public void StartTwinkle()
    {
        // The old coroutine is stopped first, so only one blink loop runs at a time.
        if (ieTwinkle != null)
            StopCoroutine(ieTwinkle);

        IsTwinkle = true;
        ieTwinkle = IEStartTwinkle();
        StartCoroutine(ieTwinkle);
    }

    public void StopTwinkle()
    {
        if (ieTwinkle == null)
            return;

        IsTwinkle = false;
        StopCoroutine(ieTwinkle);

        // StopCoroutine skips the loop's exit code, so the image is re-enabled here.
        boxImage.enabled = true;
    }

    IEnumerator IEStartTwinkle()
    {
        float delta = 0;

        if (boxImage != null)
        {
            while (IsTwinkle)
            {
                // Time adds up until it reaches twinkleSpeed seconds, then the image flips and the
                // count starts again; with 1.0 it flips about once a second.
                if (delta >= twinkleSpeed)
                {
                    boxImage.enabled = !boxImage.enabled;
                    delta = 0;
                }
                else
                    delta += Time.deltaTime;

                yield return new WaitForEndOfFrame();
            }
        }

        boxImage.enabled = true;
    }
}
