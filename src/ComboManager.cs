/*
 * Rewards combos of two or more. A combo plays a fanfare by tier, takes that tier's text from the
 * object pool and shows the bonus panel. After time seconds, the coroutine adds the tier bonus
 * times petBonus to the earned coins and returns the text to the pool. A count of 2 is good, 3 is
 * great, and 4 or more is wow.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ComboManager : MonoBehaviour
{
    public GameObject GoodText;
    public GameObject GreateText;
    public GameObject WowText;

    public int GoodBonusCoinAmount = 10;
    public int GreatBonusCoinAmount = 50;
    public int WowBonusCoinAmount = 200;

    public RectTransform BonusPanel;

    public Text BonusText;

    public int petBonus = 1;

    /// <summary>
    /// Read once by each run at its wait, so a later call does not change an earlier run's delay.
    /// </summary>
    private float duration;

    private int currentBonus;

    private GameObject currentText;

    void Start()
    {

    }

    public void ShowTextByComboCount(int count, float time)
    {
        // Counts of 0 and 1 give no bonus.
        if (count <= 1)
            return;

        duration = time;

        if (count <= 2)
        {
            AudioManager.Instance.PlaySFX(SFXType.FANFARE_GOOD);
            currentText = ObjectPool.current.GetObject(GoodText);
            currentText.transform.position = new Vector3(0, 1.5f, 0);
            currentText.gameObject.SetActive(true);
            BonusText.text = "+" + GoodBonusCoinAmount;
            currentBonus = GoodBonusCoinAmount;
        }
        else if (count <= 3)
        {
            AudioManager.Instance.PlaySFX(SFXType.FANFARE_GREAT);
            currentText = ObjectPool.current.GetObject(GreateText);
            currentText.transform.position = new Vector3(0, 1.5f, 0);
            currentText.gameObject.SetActive(true);
            BonusText.text = "+" + GreatBonusCoinAmount;
            currentBonus = GreatBonusCoinAmount;
        }
        else
        {
            AudioManager.Instance.PlaySFX(SFXType.FANFARE_WOW);
            currentText = ObjectPool.current.GetObject(WowText);
            currentText.transform.position = new Vector3(0, 1.5f, 0);
            currentText.gameObject.SetActive(true);
            BonusText.text = "+" + WowBonusCoinAmount;
            currentBonus = WowBonusCoinAmount;
        }

        StartCoroutine(BonusPanelAnimation());
    }

    IEnumerator BonusPanelAnimation()
    {
        // Each showing keeps its own text and bonus, so a new combo during the wait takes neither.
        GameObject text = currentText;
        int bonus = currentBonus;
        currentText.SetActive(true);
        BonusPanel.gameObject.SetActive(true);
        iTween.ScaleFrom(BonusPanel.gameObject, new Vector3(1, 0, 1), 0.3f);
        yield return new WaitForSeconds(duration);
        // For a great combo with petBonus 2, this adds 100 coins.
        PlayManager.Instance.EarnCoin += bonus * petBonus;
        // The panel is shared, so the first run to finish hides it even while a later bonus is
        // showing.
        BonusPanel.gameObject.SetActive(false);
        ObjectPool.current.PoolObject(text);
    }
}
