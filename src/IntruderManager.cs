/*
 * Runs the enemy side of the battle: a current intruder being fought and a queued next one, with
 * level, HP, rewards and their display. ProceedTurn signals the intruder's attack every sixth
 * turn, and StartIntruderAttack plays it. The player's attack queues monsters with
 * AddSummoningMonster. StartAttack then strikes with them one by one, and FinishAttack clears the
 * queue, holds the caller's callback in EventWaiting and checks for a kill. A kill runs
 * ChangeNext, which pays rewards, walks the next intruder in, raises the level and draws a new
 * next intruder. isEventProcessing is set in StartAttack and cleared once the outcome is settled.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class IntruderManager : Singleton<IntruderManager> {

    /// <summary>
    /// Pool of summon objects indexed by monster_number in AddSummoningMonster; each one is reused
    /// across attacks, activated on summon and deactivated after it strikes.
    /// </summary>
    public SummonedMonster[] Monsters;

    public Transform MonsterTo;
    public Transform MonsterSummoningPoint;

    public ParticleSystem SummoningEffect;
    public ParticleSystem[] AttackParticles;
    /// <summary>
    /// Number of strike coroutines still running; IEMonstersAttack waits for it to reach zero, or
    /// forces it there after 10 seconds.
    /// </summary>
    public int AttackingCount;

    public Image HpBar;
    public Text HPText;

    public int CurrentHP;
    public int CurrentMaxHP;

    public Intruder CurrentIntruder;
    public Intruder NextIntruder;

    public Text CurrentINtruderNameText;

    public PetData CurrentIntruderData;
    public PetData NextIntruderData;

    public GameObject NormalBG;
    public GameObject BossBG;

    public ParticleSystem NextIntruderAppearEffect;
    public ParticleSystem MonsterDisappearEffect;

    public ObscuredInt CurrentLevel = 1;
    Vector3 SummoingStartPoint;

    /// <summary>
    /// Monsters queued for the next StartAttack, in summon order; their position in the list sets
    /// spacing, draw order and strike order, and FinishAttack empties it.
    /// </summary>
    List<SummonedMonster> attackers = new List<SummonedMonster>();

    public bool IsMonstersAttacking;
    /// <summary>
    /// True from StartAttack until the outcome is settled (CheckDead for a survivor,
    /// OnNextIntruderMoveEnd after a kill); EventWaiting holds the end-of-attack callback while it
    /// is set.
    /// </summary>
    public bool isEventProcessing;

    public Action<bool> OnDead;
    public Action OnNewIntruder;

    public float[] IntruderAppearChanceByLevel;

    /// <summary>
    /// Written by both StartIntruderAttack and StartAttack, so whichever stored last is the one
    /// invoked.
    /// </summary>
    private Action OnAttackEndCallback;

    /// <summary>
    /// Turns since the intruder last attacked, kept in 0 to 5 because ProceedTurn wraps it at 6.
    /// </summary>
    public int attackCoolTimeCount;
    public bool guardBroken;

    public Text AttackTimerText;

    public AttackGageController AttackGage;

    protected override void Start()
    {
        base.Start();
        // Cached once so monster spacing in AddSummoningMonster is always measured from the same
        // starting x.
        SummoingStartPoint = MonsterSummoningPoint.position;

        Singleton<PlayManager>.Instance.OnTurnEnd += OnTurnEnd;
    }
    
    /// <summary>
    /// Normal mode: 100 + 80 per level, plus 1000 per full ten levels, with only that tier bonus
    /// doubled for bosses; a level 10 boss gets 100 + 800 + 2000 = 2900. Hard mode: 100 per level,
    /// times 1.5 for bosses, plus 500 per full five levels; a level 5 boss gets 750 + 500 = 1250.
    /// </summary>
    private int CalculateHPByLevel(int level, bool IsBoss)
    {
        if(!Singleton<GameParameter>.Instance.HardModeStarted)
            return 100 + (level * 80) + Mathf.FloorToInt(level/10) * 1000 * (IsBoss ? 2 : 1);
        
        return (int)((level * 100) * (IsBoss ? 1.5f : 1)) + Mathf.FloorToInt(level/5) * 500;
    }

    /// <summary>
    /// A level 5 boss pays 4 * 5 * 2 = 40 gold; a level 3 regular intruder pays 12.
    /// </summary>
    private int CalculateRewardGold(int level, bool IsBoss)
    {
        return 4 * level * (IsBoss ? 2 : 1);
    }

    /// <summary>
    /// Only bosses pay diamonds, one per level, so a level 10 boss gives 10 and regular intruders
    /// give 0.
    /// </summary>
    private int CalculateRewardDiamond(int level, bool IsBoss)
    {
        return level * (IsBoss ? 1 : 0);
    }

    /// <summary>
    /// Every fifth level is a boss level; this reads CurrentLevel, so it gives the right answer
    /// only after the level has been set.
    /// </summary>
    private bool IsBoss()
    {
        return CurrentLevel % 5 == 0;
    }

    /// <summary>
    /// Negative currentHp starts at full HP, otherwise the given HP is kept under a max recomputed
    /// from the level; NextIntruderID of 0 or less draws a random next intruder, and a negative
    /// attackTimeCount starts the attack counter at 0.
    /// </summary>
    public void Initialize(int petID, int currentHp = -1, int level = 1, int NextIntruderID = 0, int attackTimeCount = -1)
    {
        CurrentIntruderData = Singleton<PetDataManager>.Instance.GetPetData(petID);
        // The level is set first, so a drawn next intruder gets this level's grade range.
        CurrentLevel = level;
        if (NextIntruderID > 0)
        {
            NextIntruderData = Singleton<PetDataManager>.Instance.GetPetData(NextIntruderID);
        }
        else
        {
            NextIntruderData = GetRandomNextIntruder(petID);
        }

        Singleton<GameUI>.Instance.IntruderLevelText.text = "LEVEL " + CurrentLevel.ToString();


        // The boss flag is stored on the data object, and the HP, music, scaling and skill code
        // below reads it from there.
        CurrentIntruderData.IsBoss = IsBoss();

        if(currentHp < 0)
        {
            CurrentHP = CalculateHPByLevel(level, CurrentIntruderData.IsBoss);
            CurrentMaxHP = CalculateHPByLevel(level, CurrentIntruderData.IsBoss);
        }
        else
        {
            CurrentHP = currentHp;
            CurrentMaxHP = CalculateHPByLevel(level, CurrentIntruderData.IsBoss);
        }

        CurrentIntruder.spriteRenderer.sprite = Singleton<SpriteData>.Instance.GetPetSprite(CurrentIntruderData.imagePath);
        CurrentIntruder.intruderAnimator.runtimeAnimatorController = Resources.Load<RuntimeAnimatorController>("PetAni/" + CurrentIntruderData.animatorName);
        // Rebind resets the animator after its controller is swapped, so Idle starts from a clean
        // state.
        CurrentIntruder.intruderAnimator.Rebind();
        CurrentIntruder.intruderAnimator.Play("Idle");
        CurrentIntruder.SetPetData(CurrentIntruderData);
        
        CurrentINtruderNameText.text = CurrentIntruderData.petName;

        NextIntruderAppearEffect.Play();
        NextIntruder.spriteRenderer.sprite = Singleton<SpriteData>.Instance.GetPetSprite(NextIntruderData.imagePath);
        NextIntruder.intruderAnimator.runtimeAnimatorController = Resources.Load<RuntimeAnimatorController>("PetAni/" + NextIntruderData.animatorName);
        NextIntruder.intruderAnimator.Play("Idle");
        NextIntruder.SetPetData(NextIntruderData);

        if(attackTimeCount < 0)
        {
            attackCoolTimeCount = 0;

        }
        else
        {
            attackCoolTimeCount = attackTimeCount;
        }

        AttackGage.SetAttackGage(attackCoolTimeCount);

        // In hard mode the boss music, backgrounds, scaling and boss skill setup are all skipped
        // here.
        if(!Singleton<GameParameter>.Instance.HardModeStarted)
        {
            if(CurrentIntruderData.IsBoss)
            {
                Singleton<AudioManager>.Instance.PlayBGM(BGMType.BossBattle, false);
                Singleton<GameUI>.Instance.bossAppearPanel.SetBossInfo(Singleton<SpriteData>.Instance.GetPetSprite(CurrentIntruderData.imagePath), CurrentIntruderData.petName);
                Singleton<GameUI>.Instance.bossAppearPanel.StartPanel();

                this.CurrentIntruder.transform.localScale = Vector3.one * 1.5f;

                NormalBG.SetActive(false);
                BossBG.SetActive(true);
            }
            else
            {
                Singleton<AudioManager>.Instance.PlayRandomBGM();

                this.CurrentIntruder.transform.localScale = Vector3.one * 1;

                NormalBG.SetActive(true);
                BossBG.SetActive(false);
            }

            if (CurrentIntruderData.IsBoss)
            {
                // A ready boss skill fires at once and its cooldown restarts with 1; otherwise the
                // cooldown resumes with the manager's current skillCoolTimeCount.
                if (Singleton<PlayManager>.Instance.bossSkillManager.CanUseSkill())
                {
                    CurrentIntruder.SkillActivate();
                    Singleton<PlayManager>.Instance.bossSkillManager.StartCoolTime(OnBossSkillCoolTime, 1);
                }
                else
                {
                    Singleton<PlayManager>.Instance.bossSkillManager.StartCoolTime(OnBossSkillCoolTime, Singleton<PlayManager>.Instance.bossSkillManager.skillCoolTimeCount);
                }
            }
            else
            {
                Singleton<PlayManager>.Instance.bossSkillManager.EndCoolTime();
            }
        }

        UpdateHP();

        isEventProcessing = false;
    }

    /// <summary>
    /// Called once per turn. Starting from 0, calls one to five show 1 to 5 and return false; the
    /// sixth call shows 0 and returns true.
    /// </summary>
    public bool ProceedTurn()
    {
        bool can_attack = false;

        attackCoolTimeCount++;
        if(attackCoolTimeCount == 6)
        {
            attackCoolTimeCount = 0;
            can_attack = true;
        }

        AttackTimerText.text = attackCoolTimeCount.ToString();
        AttackGage.SetAttackGage(attackCoolTimeCount);

        return can_attack;
    }

    void OnTurnEnd()
    {
    }

    /// <summary>
    /// The second argument is CurrentLevel / 5 + 2 in integer division, so level 7 passes 3. The
    /// grade is drawn from IntruderAppearChanceByLevel, and one entry is then picked uniformly
    /// among intruders of that grade. At least one such entry must exist, or the index into the
    /// empty list throws.
    /// </summary>
    public PetData GetRandomNextIntruder(int current_pet_id)
    {
        int grade = RandomChance.Choose(IntruderAppearChanceByLevel, (CurrentLevel / 5 + 2)) + 1;

        List<PetData> list = new List<PetData>();
        for (int i = 0; i < Singleton<PetDataManager>.Instance.Count; i++)
        {
            PetData data = Singleton<PetDataManager>.Instance.GetPetDataIndex(i);
            if (data.IsIntruder && data.grade == grade)
            {
                list.Add(data);
            }
        }

        int value = UnityEngine.Random.Range(0, list.Count);
        return list[value];
    }

    void OnBossSkillCoolTime()
    {
        CurrentIntruder.SkillActivate();
    }
    
    private void UpdateHP()
    {
        // For any level of 1 or more, CurrentMaxHP is positive under both formulas, so the ratio
        // is defined and stays within 0 to 1 after AddDamage's clamp.
        HpBar.fillAmount = (float)CurrentHP / (float)CurrentMaxHP;
        HPText.text = CurrentHP + " / " + CurrentMaxHP;
    }

    /// <summary>
    /// The damage value is only displayed; no HP changes here. The callback runs when the animation
    /// ends, about 1.6 seconds later.
    /// </summary>
    public void StartIntruderAttack(int damage, Action _onAttackEndCallback)
    {
        OnAttackEndCallback = _onAttackEndCallback;

        StartCoroutine(ieIntruderAttack(damage));
    }

    IEnumerator ieIntruderAttack(int damage)
    {
        Vector3 startPos = CurrentIntruder.transform.position;
        Transform pet = Singleton<PlayManager>.Instance.pet.transform;

        yield return new WaitForSeconds(0.5f);

        // The intruder stops one unit to the right of the pet, then returns to the start position
        // recorded above.
        iTween.MoveTo(CurrentIntruder.gameObject, new Vector3(pet.position.x + 1, pet.position.y, pet.position.z), 0.2f);
        yield return new WaitForSeconds(0.3f);

        CurrentIntruder.Attack();

        // An active shield turns the hit into a Miss display with a different sound and no camera
        // shake.
        if(!Singleton<WeaponGuardManager>.Instance.ShieldCreated)
        {
            Singleton<AudioManager>.Instance.PlaySFX(SFXType.INTRUDER_ATTACK, 1f);
            Camera.main.GetComponent<GameCamera>().Shake("PlayerHit");
            Singleton<GameUI>.Instance.ShowDamageText(damage.ToString(), pet.position, 0, 0.2f);
        }
        else
        {
            Singleton<AudioManager>.Instance.PlaySFX(SFXType.MISS, 1f);
            Singleton<GameUI>.Instance.ShowDamageText("Miss!!", pet.position, 0, 0.2f);
        }

        yield return new WaitForSeconds(0.3f);
        iTween.MoveTo(CurrentIntruder.gameObject, startPos, 0.2f);
        yield return new WaitForSeconds(0.5f);

        // This is invoked without a null check, so callers must pass a callback.
        OnAttackEndCallback();
    }

    /// <summary>
    /// Runs after the next intruder has walked in: it promotes that intruder to current, raises the
    /// level by one and draws a new next intruder at the new level.
    /// </summary>
    void OnNextIntruderMoveEnd()
    {
        // Both sprites snap back to their home positions so the walk-in leaves no offset.
        CurrentIntruder.transform.position = CurrentIntruder.originalPosition;
        NextIntruder.transform.position = NextIntruder.originalPosition;

        Singleton<PlayManager>.Instance.bossSkillManager.ShowEmoticon(EmoticonType.ExclamationMark, 3f);

        CurrentLevel++;

        Singleton<GameUI>.Instance.IntruderLevelText.text = "LEVEL " + CurrentLevel.ToString();

        CurrentIntruderData = NextIntruderData;
        NextIntruderData = GetRandomNextIntruder(CurrentIntruderData.petID);

        // This must follow the level increment, because IsBoss reads CurrentLevel.
        CurrentIntruderData.IsBoss = IsBoss();

        CurrentIntruder.spriteRenderer.sprite = Singleton<SpriteData>.Instance.GetPetSprite(CurrentIntruderData.imagePath);
        CurrentIntruder.intruderAnimator.runtimeAnimatorController = Resources.Load<RuntimeAnimatorController>("PetAni/" + CurrentIntruderData.animatorName);
        CurrentIntruder.intruderAnimator.Rebind();
        CurrentIntruder.intruderAnimator.Play("Idle");
        CurrentIntruder.SetPetData(CurrentIntruderData);

        CurrentINtruderNameText.text = CurrentIntruderData.petName;

        NextIntruderAppearEffect.Play();
        NextIntruder.spriteRenderer.sprite = Singleton<SpriteData>.Instance.GetPetSprite(NextIntruderData.imagePath);
        NextIntruder.intruderAnimator.runtimeAnimatorController = Resources.Load<RuntimeAnimatorController>("PetAni/" + NextIntruderData.animatorName);
        NextIntruder.intruderAnimator.Rebind();
        NextIntruder.intruderAnimator.Play("Idle");
        NextIntruder.SetPetData(NextIntruderData);

        // Unlike Initialize, this presentation also runs in hard mode.
        if(CurrentIntruderData.IsBoss)
        {
            Singleton<AudioManager>.Instance.PlayBGM(BGMType.BossBattle, false);
            Singleton<GameUI>.Instance.bossAppearPanel.SetBossInfo(Singleton<SpriteData>.Instance.GetPetSprite(CurrentIntruderData.imagePath), CurrentIntruderData.petName);
            Singleton<GameUI>.Instance.bossAppearPanel.StartPanel();
            NormalBG.SetActive(false);
            BossBG.SetActive(true);

            this.CurrentIntruder.transform.localScale = Vector3.one * 1.5f;
        }
        else
        {
            // Music changes only when boss music is playing, so a change from one regular intruder
            // to the next keeps the current track.
            if(Singleton<AudioManager>.Instance.PlayingIndex == (int)BGMType.BossBattle)
            {
                Singleton<AudioManager>.Instance.PlayRandomBGM();
            }

            this.CurrentIntruder.transform.localScale = Vector3.one * 1;

            NormalBG.SetActive(true);
            BossBG.SetActive(false);
        }

        // Each new intruder starts at full HP for its level.
        CurrentHP = CalculateHPByLevel(CurrentLevel, CurrentIntruderData.IsBoss);
        CurrentMaxHP = CalculateHPByLevel(CurrentLevel, CurrentIntruderData.IsBoss);
        UpdateHP();

        if (OnNewIntruder != null)
            OnNewIntruder();

        // Releases EventWaiting, so the caller's end-of-attack callback runs only after the new
        // intruder is in place.
        isEventProcessing = false;
    }

    public void ChangeNext()
    {
        StartCoroutine(IEChageNext());
    }

    /// <summary>
    /// Pays rewards at the defeated intruder's level, plays the death and the walk-in, then runs
    /// OnNextIntruderMoveEnd and the follow-up for the current mode.
    /// </summary>
    IEnumerator IEChageNext()
    {
        Singleton<PlayManager>.Instance.EarnCoin += CalculateRewardGold(CurrentLevel, CurrentIntruderData.IsBoss);
        Singleton<PlayManager>.Instance.Diamond += CalculateRewardDiamond(CurrentLevel, CurrentIntruderData.IsBoss);

        // Captured before OnNextIntruderMoveEnd raises the level; read afterwards, IsBoss would
        // describe the newcomer.
        bool IsBossKilled = IsBoss();

        CurrentIntruder.OnDead(CurrentIntruderData.IsBoss);

        if (OnDead != null)
            OnDead(CurrentIntruderData.IsBoss);

        bool isWaiting = true;

        NextIntruder.OnWalk(CurrentIntruder.originalPosition, () =>
        {
            isWaiting = false;
        });

        // Polls every frame until NextIntruder.OnWalk reports arrival through the callback.
        while (isWaiting)
        {
            yield return null;
        }

        OnNextIntruderMoveEnd();

        attackCoolTimeCount = 0;
        AttackGage.SetAttackGage(0);

        Singleton<PlayManager>.Instance.bossSkillManager.RecoverManaGeneration();

        if (!Singleton<GameParameter>.Instance.HardModeStarted)
        {
            if (CurrentIntruderData.IsBoss)
            {
                yield return new WaitForSeconds(3);
                CurrentIntruder.SkillActivate();
                Singleton<PlayManager>.Instance.bossSkillManager.StartCoolTime(OnBossSkillCoolTime, 1);
            }
            else
            {
                Singleton<PlayManager>.Instance.bossSkillManager.EndCoolTime();

                // The chance that a regular intruder opens with its skill is 0.5 plus 0.1 per full
                // five levels, capped at 0.9; level 12 gives 2 * 0.1 + 0.5 = 0.7, and level 20 and
                // above give 0.9.
                float chance = Mathf.Clamp((CurrentLevel / 5) * 0.1f + 0.5f, 0, 0.9f);
                float value = UnityEngine.Random.Range(0, 1f);
                if (value < chance)
                {
                    CurrentIntruder.SkillActivate();
                }
            }
        }
        else if (IsBossKilled)
        {
            // In hard mode a boss kill grants +5 base attack, heals 20 HP and opens the level-up
            // skill choice.
            Singleton<PlayManager>.Instance.bonusBaseAttackPoint += 5;
            Singleton<PlayManager>.Instance.UpdateAttackPointText();

            Singleton<PlayManager>.Instance.player.HealingHP(20);

            Singleton<GameUI>.Instance.levelUpPanel.Show();
        }
    }

    private void CheckDead()
    {
        // AddDamage clamps HP at 0, so an exact 0 check covers every kill. A survivor clears
        // isEventProcessing at once; a kill leaves it set until the walk-in finishes.
        if (CurrentHP == 0)
        {
            ChangeNext();
        }
        else
        {
            isEventProcessing = false;
        }
    }

    /// <summary>
    /// Each monster sits 0.5 units further left per monster already queued, and its draw order
    /// equals its queue position. Three summons get x offsets 0, -0.5 and -1.0 and sorting orders
    /// 1, 2 and 3. score becomes the damage it deals. Adding the same index twice puts one object
    /// in the queue twice.
    /// </summary>
    public void AddSummoningMonster(int monster_number, int score)
    {
        Monsters[monster_number].transform.position = new Vector3(SummoingStartPoint.x + (-0.5f * attackers.Count), Monsters[monster_number].transform.position.y, Monsters[monster_number].transform.position.z);
        Monsters[monster_number].CurrentAttackPower = score;

        attackers.Add(Monsters[monster_number]);
        Monsters[monster_number].spriteRenderer.sortingOrder = attackers.Count;

        StartCoroutine(IEMonsterSummoing(Monsters[monster_number]));
    }

    /// <summary>
    /// The effect moves to the monster's x first; the monster appears 0.1 seconds later and scales
    /// in from a tall stretch.
    /// </summary>
    IEnumerator IEMonsterSummoing(SummonedMonster monster)
    {
        SummoningEffect.transform.position = new Vector3(monster.transform.position.x, SummoningEffect.transform.position.y, SummoningEffect.transform.position.z);
        SummoningEffect.Play();

        Singleton<AudioManager>.Instance.PlaySFX(SFXType.ACTION_SUMMONING, 1f);

        yield return new WaitForSeconds(0.1f);
        monster.gameObject.SetActive(true);

        iTween.ScaleFrom(monster.gameObject, new Vector3(1, 2.5f, 1), 0.5f);
    }

    /// <summary>
    /// The levels of all queued monsters go to BreakGuard, and its result is kept in guardBroken.
    /// Setting isEventProcessing here is what later holds the callback until any kill has been
    /// resolved.
    /// </summary>
    public void StartAttack(Action _onAttackEndCallback)
    {
        int[] monsters = new int[attackers.Count];

        for(int i = 0; i < attackers.Count; i++)
        {
            monsters[i] = attackers[i].level;
        }

        guardBroken = Singleton<WeaponGuardManager>.Instance.BreakGuard(monsters);

        OnAttackEndCallback = _onAttackEndCallback;

        isEventProcessing = true;
        IsMonstersAttacking = true;

        StartCoroutine(IEMonstersAttack());
    }

    /// <summary>
    /// Queued monsters launch 0.5 seconds apart, and the coroutine then waits until every strike
    /// has finished. StartCoroutine runs each strike up to its first yield, so AttackingCount is
    /// already raised before the next launch and the wait loop sees every strike in flight. With no
    /// attackers, FinishAttack runs at once.
    /// </summary>
    IEnumerator IEMonstersAttack()
    {
        AttackingCount = 0;

        int attackerCount = attackers.Count;

        // Two, three or four attackers trigger an intruder emoticon; other counts show none.
        if(attackers.Count == 2)
        {
            Singleton<PlayManager>.Instance.bossSkillManager.ShowEmoticon(EmoticonType.Ridiculous, 3f);
        }
        else if(attackers.Count == 3)
        {
            Singleton<PlayManager>.Instance.bossSkillManager.ShowEmoticon(EmoticonType.Embarrassed, 3f);
        }
        else if(attackers.Count == 4)
        {
            Singleton<PlayManager>.Instance.bossSkillManager.ShowEmoticon(EmoticonType.Sad, 3f);
        }

        // A lone attacker gets an extra 0.3-second pause.
        if (attackers.Count == 1)
        {
            yield return new WaitForSeconds(0.3f);
        }

        for (int i = 0; i < attackers.Count; i++)
        {
            StartCoroutine(IEAMonsterAttack(attackers[i]));
            yield return new WaitForSeconds(0.5f);
        }

        if(attackerCount >= 2)
        {
            CurrentIntruder.GoldRewardParticle.Play();
        }

        // After more than 10 seconds of accumulated frame time the count is forced to 0, and the
        // attack finishes regardless.
        float delta = 0;
        while (AttackingCount > 0)
        {
            delta += Time.deltaTime;
            yield return new WaitForEndOfFrame();

            if(delta > 10)
            {
                AttackingCount = 0;
            }
        }

        FinishAttack();
    }

    /// <summary>
    /// Each strike rushes to MonsterTo's x, deals damage at 0.3 s, returns, and vanishes 0.5 s
    /// later, about 1.1 s in all.
    /// </summary>
    IEnumerator IEAMonsterAttack(SummonedMonster monster)
    {
        AttackingCount++;
        Vector3 startPos = monster.transform.position;

        iTween.MoveTo(monster.gameObject, new Vector3(MonsterTo.position.x, monster.transform.position.y, monster.transform.position.z), 0.2f);
        yield return new WaitForSeconds(0.3f);

        monster.PlayAttackEffect();
        AddDamage(monster.CurrentAttackPower);

        // Level 7 monsters use the larger camera shake.
        string shakeName = monster.level == 7 ? "LargeExplosion" : "PlayerHit";
        Camera.main.GetComponent<GameCamera>().Shake(shakeName);

        Singleton<GameUI>.Instance.ShowDamageText(monster.CurrentAttackPower.ToString(), monster.transform.position, 0, 0.2f);
        yield return new WaitForSeconds(0.3f);

        iTween.MoveTo(monster.gameObject, startPos, 0.2f);
        yield return new WaitForSeconds(0.5f);

        MonsterDisappearEffect.transform.position = monster.transform.position;
        MonsterDisappearEffect.Play();

        monster.gameObject.SetActive(false);        
        AttackingCount--;
    }

    /// <summary>
    /// EventWaiting starts before CheckDead while isEventProcessing is still true. The callback
    /// therefore waits until CheckDead clears the flag for a survivor, or the walk-in clears it
    /// after a kill, for at most 10 seconds.
    /// </summary>
    private void FinishAttack()
    {
        IsMonstersAttacking = false;
        
        for(int i = 0; i < attackers.Count; i++)
        {
            attackers[i].gameObject.SetActive(false);
        }
        
        attackers.Clear();

        AttackingCount = 0;

        if (OnAttackEndCallback != null)
            StartCoroutine(EventWaiting(OnAttackEndCallback));

        CheckDead();
    }
    
    /// <summary>
    /// Subtracts the damage and clamps HP at 0 without checking for death; CheckDead does that once
    /// all attackers have struck.
    /// </summary>
    public void AddDamage(int damage)
    {
        CurrentHP -= damage;
        if (CurrentHP <= 0)
        {
            CurrentHP = 0;
        }
        UpdateHP();

        StartCoroutine(IEDamageMotion());
    }

    /// <summary>
    /// Runs onEventEnd once isEventProcessing is false or 10 seconds have passed, whichever comes
    /// first.
    /// </summary>
    IEnumerator EventWaiting(Action onEventEnd)
    {
        float maxWaitTime = 10.0f;
        float delta = 0;
        while (isEventProcessing && delta < maxWaitTime)
        {
            delta += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }

        if (onEventEnd != null)
            onEventEnd();
    }

    /// <summary>
    /// Guards the red flash, so a hit landing within its 0.2 seconds does nothing instead of
    /// restarting or stacking it.
    /// </summary>
    bool IsOnDamage;
    IEnumerator IEDamageMotion()
    {
        if (!IsOnDamage)
        {
            IsOnDamage = true;
            iTween.ShakePosition(CurrentIntruder.gameObject, new Vector3(0.2f, 0.2f, 0.2f), 0.3f);
            CurrentIntruder.spriteRenderer.color = Color.red;
            yield return new WaitForSeconds(0.2f);
            CurrentIntruder.spriteRenderer.color = Color.white;

            IsOnDamage = false;
        }
    }

}
