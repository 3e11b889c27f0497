/*
 * ShowText activates the object, and a coroutine hides it again after 1.5 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class TextEffect : MonoBehaviour
{
    public bool UsePunch = false;

    public float AppearTime = 0.2f;
    public float DisappearTime = 0.2f;

    public float duration = 2f;

    private Canvas canvas;

    public TextEffectType AppearEffect = TextEffectType.None;

    public TextEffectType DisappearEffect = TextEffectType.None;

    public void ShowText()
    {
        // The object must be active before StartCoroutine. A second call at 1 s still ends at 1.5
        // s, because deactivation stops both coroutines.
        gameObject.SetActive(true);
        StartCoroutine(IEShowText());
    }

    IEnumerator IEShowText()
    {
        yield return new WaitForSeconds(1.5f);

        gameObject.SetActive(false);
    }
}
