/*
 * Controls one intruder: a death reaction with knock-back and reward effects, a coroutine walk to
 * a target point, a boss aura chosen from its PetData, and the boss skill it casts on the board.
 * SetPetData must run before SkillActivate, which reads Skill_ID and grade to add cells, burn or
 * limit mana, or silence skills through PlayManager's boss skill manager, and then saves the game.
 * The death reaction and the walk both run as coroutines on this object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Intruder : MonoBehaviour
{
    public SpriteRenderer spriteRenderer;
    public Animator intruderAnimator;
    public Rigidbody2D rigidBody;
    public float speed;
    public AudioSource DeadSFX;

    public PetData petData;
    public ParticleSystem GoldRewardParticle;
    public ParticleSystem DiamondRewardParticle;
    public ParticleSystem AttackEffect;
    public ParticleSystem BossAuraEffect;

    public Vector3 originalPosition;
    public Action OnIntruderSkillActivate = null;

    void Awake()
    {
        // The starting position is captured once, before any walk moves the intruder.
        originalPosition = transform.position;
    }

    /// <summary>
    /// Called when intruder is killed by player.
    /// </summary>
    public void OnDead(bool IsBoss)
    {
        StartCoroutine(IEOnDead(IsBoss));
    }
    
    /// <summary>
    /// Called when intruder attacks building.
    /// </summary>
    public void Attack()
    {
        AttackEffect.Play();
    }

    IEnumerator IEOnDead(bool IsBoss)
    {
        // Turning off kinematic mode lets the force throw the body up and to the right. After one
        // second the body is stopped, made kinematic again, and its rotation is cleared.
        rigidBody.isKinematic = false;
        rigidBody.AddForce(new Vector2(500, 500));
        if (IsBoss == true)
        {
            Singleton<AudioManager>.Instance.PlaySFX(SFXType.BOSS_DEFEAT);
        }
        GoldRewardParticle.Play();
        if (IsBoss == true)
        {
            DiamondRewardParticle.Play();
        }
        
        DeadSFX.Play();
        yield return new WaitForSeconds(1.0f);

        rigidBody.velocity = Vector3.zero;
        rigidBody.isKinematic = true;
        transform.localEulerAngles = Vector3.zero;
    }

    public void OnWalk(Vector3 movePosition, Action OnWalkEndCallback)
    {
        StartCoroutine(IEOnWalk(movePosition, OnWalkEndCallback));
    }

    public void WalkTest()
    {
        StartCoroutine(IEOnWalk(Vector3.zero, null));
    }

    /// <summary>
    /// Lerp runs from the current position each frame with t = elapsed time * speed,
    /// so it eases in and snaps once t reaches 1; with speed 2 that takes 0.5s. After arriving
    /// within 0.001 it waits 1s before the callback.
    /// </summary>
    IEnumerator IEOnWalk(Vector3 movePosition, Action OnWalkEndCallback)
    {
        Vector3 moveDir = new Vector3(-1,0,0);

        float startTime = Time.time;
        float journeyLength = Vector3.Distance(transform.position, movePosition);
        while (Vector3.Distance(transform.position, movePosition) > 0.001f)
        {
            float distCovered = (Time.time - startTime) * speed;
            float posX = Mathf.Lerp(transform.position.x, movePosition.x, distCovered);
            transform.position = new Vector3(posX, Mathf.Lerp(transform.position.y, movePosition.y, distCovered), Mathf.Lerp(transform.position.z, movePosition.z, distCovered));
            yield return new WaitForEndOfFrame();
        }
        yield return new WaitForSeconds(1.0f);
        
        if (OnWalkEndCallback != null)
        {
            OnWalkEndCallback();
        }
        yield break;
    }

    public void SetPetData(PetData data)
    {
        petData = data;
        // BossAuraEffect is optional. When it is set, it plays for bosses and stops otherwise, so
        // giving a normal pet to an intruder clears an earlier aura.
        if (petData.IsBoss)
        {
            if (BossAuraEffect != null)
            {
                BossAuraEffect.Play();
            }
        }
        else
        {
            if (BossAuraEffect != null)
            {
                BossAuraEffect.Stop();
            }
        }
    }

    IEnumerator SkillAnimationPlay()
    {
        // The Skill state plays for a fixed 3s and then returns to Idle, whatever the clip's
        // length.
        intruderAnimator.Play("Skill");
        yield return new WaitForSeconds(3f);
        intruderAnimator.Play("Idle");
    }

    public void SkillActivate()
    {
        // The listener fires before any check, so it also runs when the skill is skipped or
        // resisted.
        if (OnIntruderSkillActivate != null)
        {
            OnIntruderSkillActivate();
        }

        // A negative Skill_ID means no skill; returning here also skips the save.
        if(petData.Skill_ID < 0)
        {
            return;
        }

        // If the player's pet resists this skill type, the boss only shows an embarrassed emoticon
        // for 3s and the method returns without saving.
        if (Singleton<PlayManager>.Instance.pet.IsSkillResist((BossSkillType)petData.Skill_ID))
        {
            Singleton<PlayManager>.Instance.bossSkillManager.ShowEmoticon(EmoticonType.Embarrassed,3.0f);
            return;
        }
        StartCoroutine(SkillAnimationPlay());

        if (petData.Skill_ID == 0 || petData.Skill_ID == 1)
        {
            //HealingPotion 생성
            //SiegeGolem 생성

            CellBehaviour[] cells = GameObject.FindObjectsOfType<CellBehaviour>();

            List<CellBehaviour> nonSpecialCells = new List<CellBehaviour>();

            foreach (CellBehaviour cell in cells)
            {
                // Candidates are cells with data above zero that have no special cell yet.
                if (cell.cellData > 0 && !cell.HasSpecialCell())
                {
                    nonSpecialCells.Add(cell);
                }
            }

            if (nonSpecialCells.Count > 0)
            {
                // Up to grade + 1 distinct cells receive the skill's cell, because each pick is
                // removed from the list. With grade 2 and only two candidates, two cells are made.
                for (int i = 0; i < ((petData.grade + 1)); i++)
                {
                    int index = UnityEngine.Random.Range(0, nonSpecialCells.Count);
                    Singleton<PlayManager>.Instance.bossSkillManager.CreateCell((BossSkillType)petData.Skill_ID, nonSpecialCells[index]);
                    nonSpecialCells.Remove(nonSpecialCells[index]);

                    if (nonSpecialCells.Count == 0)
                    {
                        break;
                    }

                    // The loop also stops once grade + 1 cells are made.
                    if (i == petData.grade)
                    {
                        break;
                    }
                }
            }
        }
        else if (petData.Skill_ID == 2)
        {
            //ManaBurn
            float manaDecreseAmountByOnce = ((float)petData.grade * 15f);

            // The burn amount is grade times 15, so grade 2 burns 30.
            Singleton<PlayManager>.Instance.bossSkillManager.ManaBurn(manaDecreseAmountByOnce);
        }
        else if (petData.Skill_ID == 3)
        {
            //ManaLocker
            Singleton<PlayManager>.Instance.bossSkillManager.ReduceManaGeneration(petData.grade);
        }
        else if (petData.Skill_ID == 4)
        {
            //SkillLocker
            int skillLockCount = UnityEngine.Random.Range(1, petData.grade); // 실버 => 1 / 골드 => 2 / 다이아몬드 => 3
            // Random.Range with ints excludes its maximum, so grade 3 gives 1 or 2. The cap of 4
            // matters because only four skill indices exist, and the retry loop below needs that
            // many distinct ones.
            if (skillLockCount > 4)
                skillLockCount = 4;

            // InactiveArea is a bit mask with bit n set for locked skill n; locking skills 0 and 2
            // gives binary 0101, which is 5.
            int InactiveArea = 0;

            for (int i = 0; i < skillLockCount; i++)
            {
                //0~3까지의 수 중 하나에 해당하는 skillIndex를 뽑는다
                int skillIndex = UnityEngine.Random.Range(0, 4);

                //이미 잠근 스킬일 경우 하나씩을 깎아!.
                if ((InactiveArea & (1 << skillIndex)) == 0)
                {
                    InactiveArea |= (1 << skillIndex);
                }
                else
                {
                    // An index already in the mask is drawn again by repeating this iteration, so
                    // the mask ends with exactly skillLockCount distinct bits.
                    i--;
                }
            }

            Singleton<PlayManager>.Instance.bossSkillManager.SilenceSkill(InactiveArea, 10);
        }
        // The game is saved only after a skill that got past both early returns.
        Singleton<PlayManager>.Instance.SaveGame();      
    }
}
