/*
 * Runs the boss's skills and the way they show on screen. Start subscribes a turn-end handler.
 * Once StartCoolTime has run, that handler counts the cooldown up each turn. When the count passes
 * skillCoolTime it wraps to zero and calls the stored callback, and CanUseSkill is true only at
 * zero. The same handler counts down any silence, refreshing the locked skill buttons and
 * unlocking them at zero. Each skill changes game state, then plays its particles, sound, a title
 * popup and a boss emoticon; emoticons share one coroutine slot, so a new one cuts the old short.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BossSkillManager : MonoBehaviour
{
    /// <summary>
    /// Length of a cooldown cycle and the divisor of the bar fill, so it must stay above zero.
    /// </summary>
    public int skillCoolTime = 20;
    /// <summary>
    /// Counts up from the value StartCoolTime gives; zero means the skill is ready.
    /// </summary>
    public int skillCoolTimeCount = 1;

    public IceCell iceCellPrefab;
    public StoneCell stoneCellPrefab;

    /// <summary>
    /// Turned on by StartCoolTime and off by EndCoolTime; while off, turn ends leave the count
    /// alone.
    /// </summary>
    private bool coolTimeCountStarted = false;

    public Image SkillCoolTimeBar;
    public Text SkillCoolTimeText;

    /// <summary>
    /// Called each time the count wraps to zero; StartCoolTime replaces it and EndCoolTime clears
    /// it.
    /// </summary>
    public System.Action OnSkillCoolTime;
    public GameObject BossEmoticonList;

    public ParticleSystem ManaBurnEffect;
    public ParticleSystem SadnessEffect;
    public ParticleSystem SilenceEffect;

    public AudioSource ManaBurnSFX;
    public AudioSource SadnessSFX;
    public AudioSource SilenceSFX;

    public TMP_Text SkillTitleText;

    /// <summary>
    /// Running total of generation taken by ReduceManaGeneration, all given back at once by
    /// RecoverManaGeneration.
    /// </summary>
    public float ReducedManaAmount;
    /// <summary>
    /// Bit mask over the four skill buttons: bit i set means button i is locked.
    /// </summary>
    public int SilencedData;
    /// <summary>
    /// Turns of silence left; each turn end takes one off until it reaches zero.
    /// </summary>
    public int SilenceDuration;

    private List<BaseSpecialCell> cellList = new List<BaseSpecialCell>();

    private void Start()
    {
        PlayManager.Instance.OnTurnEnd += OnTurnEnd;
    }

    private void OnTurnEnd()
    {
        // With skillCoolTime 20 and a start of 1, the count reaches 20 after 19 turn ends and the
        // 20th wraps it to 0 and fires the callback; from 0, a full cycle takes 21 turn ends.
        if (coolTimeCountStarted == true)
        {
            if (skillCoolTimeCount < skillCoolTime)
            {
                skillCoolTimeCount++;
            }
            else
            {
                skillCoolTimeCount = 0;

                if (OnSkillCoolTime != null)
                    OnSkillCoolTime();
            }

            // The bar shows count over total, e.g. 5 of 20 gives 0.25, and it empties on the wrap
            // turn.
            SkillCoolTimeBar.fillAmount = (float)skillCoolTimeCount / (float)skillCoolTime;
            SkillCoolTimeText.text = skillCoolTimeCount + " / " + skillCoolTime;
        }

        // The decrement comes before the button texts, so they show the turns left after this one;
        // the turn that reaches zero unlocks the buttons.
        if (SilenceDuration > 0)
        {
            SilenceDuration--;

            for (int i = 0; i < 4; i++)
            {
                if (IsSilencedSkill(i) == true)
                {
                    GameUI.Instance.SkillButtons[i].SetLockingTurnText(SilenceDuration);
                }
            }

            if (SilenceDuration == 0)
            {
                EndSilence();
            }
        }
    }

    /// <summary>
    /// Handle of the running emoticon coroutine, kept so ShowEmoticon can stop it.
    /// </summary>
    private IEnumerator ieShowEmoticon;

    public bool CanUseSkill()
    {
        return skillCoolTimeCount == 0;
    }

    public void ShowCoolTimeBar()
    {
        SkillCoolTimeBar.transform.parent.gameObject.SetActive(true);
        SkillCoolTimeBar.fillAmount = (float)skillCoolTimeCount / (float)skillCoolTime;
    }

    /// <summary>
    /// coolTime is the starting count, not the cycle length; the default 1 puts the count off zero,
    /// so CanUseSkill stays false until the first wrap.
    /// </summary>
    public void StartCoolTime(System.Action skillCoolTimeCallback, int coolTime = 1)
    {
        coolTimeCountStarted = true;
        OnSkillCoolTime = skillCoolTimeCallback;
        skillCoolTimeCount = coolTime;
        ShowCoolTimeBar();
    }

    /// <summary>
    /// Hides the bar and stops counting but leaves skillCoolTimeCount where it was.
    /// </summary>
    public void EndCoolTime()
    {
        OnSkillCoolTime = null;
        SkillCoolTimeBar.transform.parent.gameObject.SetActive(false);
        coolTimeCountStarted = false;
    }

    /// <summary>
    /// Takes the amount straight out of the mana system, then plays the skill's feedback.
    /// </summary>
    public void ManaBurn(float amount)
    {
        Singleton<ManaSystem>.Instance.UseMana(amount, false);
        ShowEmoticon(EmoticonType.Mana, 3f);
        ManaBurnEffect.Play();
        ManaBurnSFX.Play();
        StartCoroutine(ShowSkillTitle("MANABURN!"));
    }

    public void ReduceManaGeneration(float amount)
    {
        // Takes at least 1 and at most generation minus 1, so generation of 2 or more stays at 1
        // or above: with generation 5, a request of 10 takes 4 and a request of 0.5 takes 1.
        float reduced = Mathf.Clamp(amount, 1f, Singleton<ManaSystem>.Instance.ManaGeneration - 1f);
        ReducedManaAmount += reduced;
        Singleton<ManaSystem>.Instance.ManaGeneration -= reduced;
        // The yellow gauge marks that generation is drained until RecoverManaGeneration turns it
        // white.
        Singleton<ManaSystem>.Instance.ManaGageImage.color = Color.yellow;
        ShowEmoticon(EmoticonType.Mana, 3f);
        SadnessEffect.Play();
        SadnessSFX.Play();
        StartCoroutine(ShowSkillTitle("SADNESS!"));
    }

    /// <summary>
    /// Runs are never stopped or replaced, so each one hides the shared title text three seconds
    /// after its own start, while a two-second punch scale plays.
    /// </summary>
    IEnumerator ShowSkillTitle(string text)
    {
        SkillTitleText.gameObject.SetActive(true);
        SkillTitleText.text = text;
        iTween.PunchScale(SkillTitleText.gameObject, Vector3.one * 1.3f, 2f);
        yield return new WaitForSeconds(3f);
        SkillTitleText.gameObject.SetActive(false);
    }

    public void RecoverManaGeneration()
    {
        // Gives back what the drain took, so the partner's own generation stays.
        Singleton<ManaSystem>.Instance.ManaGeneration += ReducedManaAmount;
        Singleton<ManaSystem>.Instance.ManaGageImage.color = Color.white;
        // Zeroing the total makes a second call give nothing back.
        ReducedManaAmount = 0f;
    }

    /// <summary>
    /// silenceData is a bit mask; the default 0 locks no button. For example, 5 (binary 0101) locks
    /// buttons 0 and 2 for 10 turn ends. A new call replaces any mask and duration already running.
    /// </summary>
    public void SilenceSkill(int silenceData = 0, int duration = 10)
    {
        SilencedData = silenceData;
        SilenceDuration = duration;

        ShowEmoticon(EmoticonType.Laugh, 3f);
        SilenceEffect.Play();
        SilenceSFX.Play();
        StartCoroutine(ShowSkillTitle("SILENCE!"));

        for (int i = 0; i < 4; i++)
        {
            if (IsSilencedSkill(i) == true)
            {
                GameUI.Instance.SkillButtons[i].Lock(true);
                GameUI.Instance.SkillButtons[i].SetLockingTurnText(SilenceDuration);
            }
        }
    }

    private bool IsSilencedSkill(int index)
    {
        // Tests bit index of the mask; callers pass 0 to 3.
        return (SilencedData & (1 << index)) > 0;
    }

    /// <summary>
    /// Clears the mask and unlocks all four buttons, whichever of them were silenced.
    /// </summary>
    public void EndSilence()
    {
        SilencedData = 0;

        for (int i = 0; i < 4; i++)
        {
            GameUI.Instance.SkillButtons[i].Unlock();
        }
    }

    /// <summary>
    /// stoneTurnDuration only affects StoneCell; a positive value overrides the random 3 to 7 turn duration,
    /// which Random.Range's exclusive upper bound gives.
    /// </summary>
    public void CreateCell(BossSkillType type, CellBehaviour TargetCell, int stoneTurnDuration = -1)
    {
        // Each case puts the new overlay under the target cell at zero local offset and unit
        // scale, so it covers that cell, and initializes it before activating it.
        switch (type)
        {
            case BossSkillType.IceCell:
                var iceCell = Instantiate(iceCellPrefab);
                iceCell.transform.SetParent(TargetCell.transform);
                iceCell.transform.localPosition = Vector3.zero;
                iceCell.transform.localScale = Vector3.one;

                iceCell.Initialize(TargetCell);
                iceCell.ActivateCell();
                ShowEmoticon(EmoticonType.IceCell, 3f);
                StartCoroutine(ShowSkillTitle("FREEZE!"));
                break;

            case BossSkillType.StoneCell:
                var stoneCell = Instantiate(stoneCellPrefab);
                stoneCell.transform.SetParent(TargetCell.transform);
                stoneCell.transform.localPosition = Vector3.zero;
                stoneCell.transform.localScale = Vector3.one;

                stoneCell.Initialize(TargetCell);

                stoneCell.TurnDuration = Random.Range(3, 8);
                StartCoroutine(ShowSkillTitle("PETRIFY!"));

                // The override replaces the random roll and is set before ActivateCell is called.
                if (stoneTurnDuration > 0)
                    stoneCell.TurnDuration = stoneTurnDuration;

                stoneCell.ActivateCell();
                ShowEmoticon(EmoticonType.StoneCell, 3f);
                break;

            // Any other type creates no cell and shows nothing.
            default:
                break;
        }
    }

    /// <summary>
    /// A new emoticon replaces the one showing, and hides after its own time.
    /// </summary>
    public void ShowEmoticon(EmoticonType type, float time = 3f)
    {
        if (ieShowEmoticon != null)
            StopCoroutine(ieShowEmoticon);
        ieShowEmoticon = IEShowEmoticon(type, time);
        StartCoroutine(ieShowEmoticon);
    }

    /// <summary>
    /// Child order must match the enum: only the child whose index equals (int)type is shown. A
    /// type past the child count shows the panel with every child hidden. The whole list hides
    /// again after time seconds.
    /// </summary>
    IEnumerator IEShowEmoticon(EmoticonType type, float time = 3f)
    {
        BossEmoticonList.SetActive(true);
        for (int i = 0; i < BossEmoticonList.transform.childCount; i++)
        {
            if (i == (int)type)
            {
                BossEmoticonList.transform.GetChild(i).gameObject.SetActive(true);
            }
            else
            {
                BossEmoticonList.transform.GetChild(i).gameObject.SetActive(false);
            }
        }
        yield return new WaitForSeconds(time);
        BossEmoticonList.SetActive(false);
    }
}
