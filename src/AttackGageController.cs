/*
 * Colors the first index gage sprites from GageColors and whites out the rest. Reaching 5 invokes
 * OnFull, then blinks and bobs the five gages. A later lower value stops the blink and resets
 * their heights. The blink coroutine polls gageTwinkle, so that flag is the only link between the
 * two paths.
 */
using DG.Tweening;
using System;
using System.Collections;
using UnityEngine;

public class AttackGageController : MonoBehaviour {
    public Action OnFull;

    public int Count {
        get {
            return count;
        }
    }

    public SpriteRenderer[] Gages;
    public Color[] GageColors;

    bool gageTwinkle = false;

    int count = 0;

    // Use this for initialization
    void Start () {
    }

    public void SetAttackGage(int index)
    {
        count = index;

        for (int i = 0; i < Gages.Length; i ++)
        {
            // Example: index 3 colors Gages 0, 1 and 2 and leaves 3 onward white.
            if(i <= index - 1)
            {
                Gages[i].color = GageColors[i];
            }
            else
            {
                Gages[i].color = Color.white;
            }
        }

        if(index == 5)
        {
            if(OnFull != null)
            {
                OnFull();
            }
            gageTwinkle = true;
            StartCoroutine(twinkleAttackGage());
			iTween.PunchScale(gameObject, Vector3.one * 0.5f, 0.5f);

            for (int i = 0; i < 5; i++)
            {
                Gages[i].transform.DOLocalMoveY(0.1f, .3f).SetLoops(10, LoopType.Yoyo).SetDelay(0.1f * i).SetRelative();
            }
        }
        else if(gageTwinkle)
        {
            gageTwinkle = false;

            for (int i = 0; i < 5; i++)
            {
                Gages[i].enabled = true;
                Gages[i].transform.DOComplete();
                // After the bob tweens are completed, Y is forced back to 0 so the gages rest at
                // their base height.
                Gages[i].transform.localPosition = new Vector3(Gages[i].transform.localPosition.x, 0, Gages[i].transform.localPosition.z);
            }
        }
    }

    IEnumerator twinkleAttackGage()
    {
        var enable = true;
        while (gageTwinkle)
        {
            for (int i = 0; i < 5; i++)
            {
                Gages[i].enabled = enable;
            }
            yield return new WaitForSeconds(.2f);

            enable = !enable;
        }

        // Reached once gageTwinkle turns false, so no gage is left hidden mid-blink.
        for (int i = 0; i < 5; i++)
        {
            Gages[i].enabled = true;
        }
    }
}
