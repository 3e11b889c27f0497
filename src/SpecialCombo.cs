/*
 * SpecialCombo holds one serialized number sequence and its score bonus, and matches it against a
 * played sequence element by element. SpecialComboPanel takes the first matching entry in Combos
 * and fills the monster images and the title and score text from it. It then runs a staged iTween
 * animation timed by EffectTimes, passes the combo to the caller's callback and deactivates
 * itself. When nothing matches, the callback receives null at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using CodeStage.AntiCheat.ObscuredTypes;

[System.Serializable]
public class SpecialCombo
{
    public string ComboTitle = string.Empty;
    public int[] comboNumber;

    public ScoreAdditionalType addType;
    public int addAmount = 1;

    /// <summary>
    /// A match needs equal length and equal values in the same order. For example, {1,2,3} matches
    /// only {1,2,3}, not {3,2,1} or {1,2}.
    /// </summary>
    public bool CheckIsSpecialCombo(int[] numbers)
    {
        bool result = true;

        if (this.comboNumber.Length != numbers.Length)
            return false;

        for (int i = 0; i < numbers.Length; i++)
        {
            if (numbers[i] != this.comboNumber[i])
            {
                result = false;
                break;
            }
        }

        return result;
    }
}

public class SpecialComboPanel : MonoBehaviour
{
    [SerializeField]
    public SpecialCombo[] Combos;
    public Sprite[] sprites;
    public Image[] MonsterImages;
    public GameObject BGPanel;
    public GameObject ComboMarkPanel;
    public TMP_Text ComboTitle;
    public TMP_Text ScoreText;

    /// <summary>
    /// Needs at least five durations, read by index 0 to 4 by the stages of IEStartEffect.
    /// </summary>
    public float[] EffectTimes;
    private SpecialCombo currentCombo = null;
    private System.Action<SpecialCombo> endCallback;

    public AudioSource PanelAppearSFX;
    public AudioSource MonsterAppearSFX;
    public AudioSource SpecialComboSFX;

    public void PlayEffect(int[] numbers, System.Action<SpecialCombo> _endCallback)
    {
        endCallback = _endCallback;
        gameObject.SetActive(true);
        // Scale is reset here because the last stage of the coroutine squashes it to
        // Vector3.right; without this reset, a replay would start flattened.
        transform.localScale = Vector3.one;

        currentCombo = null;
        // The first match wins, so order in Combos decides only between entries with identical
        // sequences.
        foreach(var combo in Combos)
        {
            if(combo.CheckIsSpecialCombo(numbers))
            {
                currentCombo = combo;
                break;
            }
        }

        if(currentCombo == null)
        {
            if(endCallback != null)
            {
                endCallback(null);
                gameObject.SetActive(false);
            }
            else
                gameObject.SetActive(false);
            return;
        }

        for(int i = 0; i < currentCombo.comboNumber.Length; i++)
        {
            // Images are filled in reverse, and numbers index sprites from 1. For example, combo
            // {2,5,1} puts sprites[0], sprites[4] and sprites[1] into images 0, 1 and 2.
            // MonsterImages needs at least as many entries as the combo has numbers.
            MonsterImages[i].sprite = sprites[currentCombo.comboNumber[currentCombo.comboNumber.Length - 1 - i] - 1];
        }

        ComboTitle.text = currentCombo.ComboTitle;
        // STATIC_ADD shows "+" and every other type shows "x", followed by addAmount and "PT", for
        // example "+3PT".
        if (currentCombo.addType == ScoreAdditionalType.STATIC_ADD)
        {
            ScoreText.text = "+";
        }
        else
        {
            ScoreText.text = "x";
        }
        ScoreText.text += currentCombo.addAmount.ToString() + "PT";

        // Everything starts hidden so the coroutine can reveal one element per stage.
        BGPanel.SetActive(false);
        ComboMarkPanel.SetActive(false);
        for (int i = 0; i < MonsterImages.Length; i++)
            MonsterImages[i].gameObject.SetActive(false);
        ComboTitle.gameObject.SetActive(false);
        ScoreText.gameObject.SetActive(false);

        StartCoroutine(IEStartEffect());
    }

    IEnumerator IEStartEffect()
    {
        BGPanel.SetActive(true);
        PanelAppearSFX.Play();
        iTween.ScaleTo(gameObject, Vector3.one, EffectTimes[0]);
        yield return new WaitForSeconds(EffectTimes[0]);
        ComboMarkPanel.SetActive(true);
        iTween.ScaleFrom(ComboMarkPanel, Vector3.up, EffectTimes[1]);
        yield return new WaitForSeconds(EffectTimes[1]);
        for(int i = 0; i < currentCombo.comboNumber.Length; i++)
        {
            // Reveals from the last image index down to 0, so the image holding comboNumber[0]
            // appears first. Images appear 0.3 seconds apart, and each sound is pitched 0.3 higher
            // than the one before: 1.0, 1.3, 1.6 for three.
            MonsterImages[currentCombo.comboNumber.Length - 1 - i].gameObject.SetActive(true);
            iTween.FadeFrom(MonsterImages[currentCombo.comboNumber.Length - 1 - i].gameObject, 0, EffectTimes[2]);
            iTween.ScaleFrom(MonsterImages[currentCombo.comboNumber.Length - 1 - i].gameObject, Vector3.one * 2, EffectTimes[2]);
            iTween.ScaleFrom(ComboMarkPanel, Vector3.one * 1.5f, EffectTimes[2] / 2.0f);

            Singleton<AudioManager>.Instance.PlaySFXWithPitch(MonsterAppearSFX, 1.0f, 1.0f + i * 0.3f);
            yield return new WaitForSeconds(0.3f);
        }
        ComboTitle.gameObject.SetActive(true);
        SpecialComboSFX.Play();
        iTween.ScaleFrom(ComboTitle.gameObject, Vector3.one * 2, EffectTimes[3]);
        yield return new WaitForSeconds(EffectTimes[3]);
        ScoreText.gameObject.SetActive(true);

        iTween.PunchScale(ScoreText.gameObject, Vector3.one * 1.3f, EffectTimes[4]);
        yield return new WaitForSeconds(EffectTimes[4]);

        // Collapses to Vector3.right, flat on y and z, over 0.2 seconds; the 0.3-second wait lets
        // that finish before deactivation.
        iTween.ScaleTo(gameObject, Vector3.right, 0.2f);
        yield return new WaitForSeconds(0.3f);

        if(endCallback != null)
        {
            // The callback runs before deactivation and receives the matched combo with its
            // addType and addAmount.
            endCallback(currentCombo);
        }
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Runs the same first-match test as PlayEffect without touching any UI or state.
    /// </summary>
    public bool CheckSpecialCombo(int[] numbers)
    {
        foreach(var combo in Combos)
        {
            if(combo.CheckIsSpecialCombo(numbers))
            {
                return true;
            }
        }
        return false;
    }
}
