/*
 * A boss warning banner. StartPanel activates it, scales it in from double height and plays the
 * warning sound. The background pulses red for 3 seconds, then the sound stops and the panel hides
 * itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BossAppearPanel : MonoBehaviour
{
    public Text BossName;
    public Image BG;
    public Image BossImage;

    Color BGColor;

    public AudioSource WarningSFX;

    public float TopTextSpeed = -5;
    public float MidTextSpeed = 10;
    public float BottomTextSpeed = -1;

    Vector3[] StartPosition = new Vector3[3];

    void Awake()
    {
        BGColor = BG.color;
    }


    public void SetBossInfo(Sprite sprite, string name)
    {
        BossImage.sprite = sprite;
        BossName.text = name;
    }

    public void StartPanel()
    {
        this.gameObject.SetActive(true);
        StartCoroutine(IEStartPanel());

    }

    IEnumerator IEStartPanel()
    {
        iTween.ScaleFrom(this.gameObject, new Vector3(1, 2, 1), 1.0f);
        float delta = 0f;
        WarningSFX.Play();
        BG.color = BGColor;
        while(delta < 3f)
        {
            delta += Time.deltaTime;
            // Red follows sin(3πt), peaking at about 0.17 seconds and repeating every 2/3 second,
            // while alpha keeps the value saved in Awake.
            BG.color = new Color(Mathf.Sin(Mathf.PI * delta * 3), 0f, 0f, BGColor.a);
            yield return new WaitForEndOfFrame();
        }
        WarningSFX.Stop();
        this.gameObject.SetActive(false);
    }
}
