/*
 * On each enable, punch-scales every child sprite found in Awake, 0.1 s apart, with alternating
 * vibrato of 8 and 5. On disable, it completes those tweens.
 */
using UnityEngine;
using DG.Tweening;

public class UI_ExclamationWords : MonoBehaviour
{
    SpriteRenderer[] anims;

	private void Awake()
	{
        anims = GetComponentsInChildren<SpriteRenderer>();
	}

	void OnEnable()
	{
        int i = 0;
        foreach (var t in anims)
        {
            t.transform.DOPunchScale(Vector3.one * 0.5f, 1f, i%2==0 ? 8 : 5).SetDelay(0.1f * i);
            i++;
        }
	}


	void OnDisable()
	{
		foreach (var t in anims)
		{
            t.transform.DOComplete();
		}
	}
}
