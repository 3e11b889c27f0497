/*
 * Runs the player's pet during play and applies its ability to the game state. Awake picks the
 * pet's data: hard mode always uses pet 40, and otherwise the player's selected pet is used if its
 * ID is above 0. If no pet data results outside hard mode, the pet is blanked and Awake returns
 * without subscribing, so no handler runs. Otherwise Awake subscribes every handler to a
 * PlayManager event, and each handler checks the pet's ID against PetType before changing coins,
 * mana, item costs, resisted boss skills or the shared attack and score bonuses. Many branches
 * also call ShowEmoticon, which plays the "Skill" animation and returns to "Idle" three seconds
 * after the latest call.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using TMPro;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Holds one pet per instance, chosen once in Awake; all pet-specific behavior is a branch on
/// petData.petID inside the event handlers below.
/// </summary>
public class Pet : MonoBehaviour
{
    /// <summary>
    /// Serialized, so it can come from the Inspector; Awake replaces it when hard mode is on or a
    /// pet is selected, and every handler reads it through ComparePetID.
    /// </summary>
    public PetData petData;
    /// <summary>
    /// Holds BossSkillType values stored as ints; OnInit fills it for some pets and IsSkillResist
    /// searches it.
    /// </summary>
    public List<int> SkillResistList = new List<int>();
    public SpriteRenderer spriteRenderer;
    public Animator animator;
    public Image BallonImage;
    public Text BallonText;

    /// <summary>
    /// The cell that GreenHat marks with specialCellEdge in OnInit and compares by reference in
    /// OnCellMerge.
    /// </summary>
    public CellBehaviour CenterCell;
    public Sprite specialCellEdge;
    public ParticleSystem goldParticle;
    public ParticleSystem NoMoreSpaceDamageParticle;
    public ParticleSystem PetOnSkillEffect;

    /// <summary>
    /// The running balloon coroutine, kept so that ShowTextBallon can stop it before starting
    /// another.
    /// </summary>
    IEnumerator ieTextBallon;
    /// <summary>
    /// Records whether Zad's +20 HP bonus is currently inside bonusBaseAttackPoint, so it is added
    /// and removed once each.
    /// </summary>
    bool zadHPBonus;

    public void Awake()
    {
        // Overwrites any Inspector references with the components on this GameObject before they
        // are used below.
        animator = GetComponent<Animator>();
        spriteRenderer = GetComponent<SpriteRenderer>();


        if (Singleton<GameParameter>.Instance.HardModeStarted)
        {
            // Hard mode ignores the player's selection and does not null-check the result the way
            // the other branch does.
            petData = Singleton<PetDataManager>.Instance.GetPetData(40);
            animator.runtimeAnimatorController = Resources.Load<RuntimeAnimatorController>(string.Concat("PetAni/", petData.animatorName));
            animator.Play("Idle");
        }
        else
        { 
            // With an ID of 0 or below, petData keeps its serialized value and the animator
            // controller is left as it is.
            if (Singleton<GameParameter>.Instance.playerData.SelectedPetID > 0)
            {
                petData = Singleton<PetDataManager>.Instance.GetPetData((int)Singleton<GameParameter>.Instance.playerData.SelectedPetID);
                animator.runtimeAnimatorController = Resources.Load<RuntimeAnimatorController>(string.Concat("PetAni/", petData.animatorName));
                animator.Play("Idle");
            }
                

            // Hides the pet and turns off its BoxCollider2D, then returns before the event
            // subscriptions below.
            if(petData == null)
            {
                animator.runtimeAnimatorController = null;
                spriteRenderer.sprite = null;
                GetComponent<BoxCollider2D>().enabled = false;
                return;
            }
        }
                
        // Subscriptions happen only once pet data exists, since every handler dereferences petData
        // through ComparePetID.
        Singleton<PlayManager>.Instance.OnInit += OnInit;
        Singleton<PlayManager>.Instance.OnMerge += OnCellMerge;
        Singleton<PlayManager>.Instance.OnClear += OnCellClear;
        Singleton<PlayManager>.Instance.BeforeSummoning += OnBeforeCellSummoning;
        Singleton<PlayManager>.Instance.BeforeGameOver += BeforeGameOver;
        Singleton<PlayManager>.Instance.AfterComboEffect += AfterComboEffect;
        Singleton<PlayManager>.Instance.OnDiamondCreated += OnDiamondCreated;
        Singleton<PlayManager>.Instance.OnManaPotionUsed += OnManaPotionUsed;
        Singleton<PlayManager>.Instance.OnGenerateMana += OnGenerateMana;
        Singleton<PlayManager>.Instance.OnReadyFireBall += OnReadyFireBall;
        Singleton<PlayManager>.Instance.OnReadyUpgrader += OnReadyUpgrader;
        Singleton<PlayManager>.Instance.BeforeCalculateScore += BeforeCalculateScore;
        Singleton<PlayManager>.Instance.BeforeApplyCell += BeforeApplyCell;
        Singleton<PlayManager>.Instance.OnIntruderDead += OnIntruderDead;
        Singleton<PlayManager>.Instance.OnTurnEnd += OnTurnEnd;
        Singleton<PlayManager>.Instance.OnGoldEarn += OnGoldEarn;
        Singleton<PlayManager>.Instance.OnUseSkill += OnUseSkill;
        Singleton<PlayManager>.Instance.OnNewIntruder += OnNewIntruder;
        Singleton<PlayManager>.Instance.OnIntruderSkillActivate += OnIntruderSkillActivate;
    }

    /// <summary>
    /// Each boss skill activation raises BlackDragon's shared attack bonus by 1 for the rest of the
    /// run, with no reset in this class.
    /// </summary>
    void OnIntruderSkillActivate()
    {
        if(ComparePetID(PetType.BlackDragon))
        {
            Singleton<PlayManager>.Instance.bonusBaseAttackPoint += 1;
            // The label shows the pet's own attack plus the bonus, e.g. AttackPoint 10 and a bonus
            // of 3 display "13".
            Singleton<GameUI>.Instance.AttackPointText.text = (petData.AttackPoint + (int)Singleton<PlayManager>.Instance.bonusBaseAttackPoint).ToString();

            ShowEmoticon(EmoticonType.Upset);
            PetOnSkillEffect.Play();
        }
    }

    /// <summary>
    /// Linear scan of the resist list; an entry added twice by repeated OnInit calls does not
    /// change the result.
    /// </summary>
    public bool IsSkillResist(BossSkillType type)
    {
        for(int i =0; i<SkillResistList.Count; i++)
        {
            if(SkillResistList[i] == (int)type)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Applies an opening hit on each new intruder, scaled from its maximum HP.
    /// </summary>
    void OnNewIntruder()
    {
        if(ComparePetID(PetType.Mimic))
        {
            // The product is truncated by the int cast, e.g. CurrentMaxHP 95 gives 9.5 and deals 9
            // damage; Gumiho's 25% of 95 gives 23.
            Singleton<PlayManager>.Instance.intruder.AddDamage((int)(Singleton<PlayManager>.Instance.intruder.CurrentMaxHP * 0.1f));
            
            ShowEmoticon(EmoticonType.Attack);
            PetOnSkillEffect.Play();
        }
        else if (ComparePetID(PetType.Gumiho))
        {
            Singleton<PlayManager>.Instance.intruder.AddDamage((int)(Singleton<PlayManager>.Instance.intruder.CurrentMaxHP * 0.25f));
            ShowEmoticon(EmoticonType.Attack);
            PetOnSkillEffect.Play();
        }
    }

    /// <summary>
    /// Skill use pays NoviceMagician 20 coins and BlackDragon 100, and costs Thief 30.
    /// </summary>
    void OnUseSkill()
    {
        if(ComparePetID(PetType.NoviceMagician))
        {
            Singleton<PlayManager>.Instance.EarnCoin += 20;
            ShowEmoticon(EmoticonType.Gold);
            PetOnSkillEffect.Play();
        }
        else if (ComparePetID(PetType.BlackDragon))
        {
            Singleton<PlayManager>.Instance.EarnCoin += 100;
            ShowEmoticon(EmoticonType.Gold);
            PetOnSkillEffect.Play();
        }
        else if (ComparePetID(PetType.Thief))
        {
            ShowEmoticon(EmoticonType.Sad);
            Singleton<PlayManager>.Instance.EarnCoin -= 30;
            // Thief's charge is clamped, so 20 coins become 0 rather than -10.
            if (Singleton<PlayManager>.Instance.EarnCoin < 0)
                Singleton<PlayManager>.Instance.EarnCoin = 0;
            goldParticle.Play();
        }
    }

    /// <summary>
    /// WeaponShopMaster gains 2 mana each time the OnGoldEarn event fires.
    /// </summary>
    void OnGoldEarn()
    {
        if (ComparePetID(PetType.WeaponShopMaster))
        {
            Singleton<ManaSystem>.Instance.FillMana(2);
            ShowEmoticon(EmoticonType.Joy);
            PetOnSkillEffect.Play();
        }
    }

    void OnTurnEnd()
    {
        // No turn-end effect applies once the game is over.
        if (Singleton<PlayManager>.Instance.gameState == GameState.GameOver) return;

        if (ComparePetID(PetType.FarmHen) && Singleton<ManaSystem>.Instance.IsFull)
        {            
            Singleton<PlayManager>.Instance.EarnCoin += 2;
            ShowEmoticon(EmoticonType.Gold);
            PetOnSkillEffect.Play();
        }

        if (ComparePetID(PetType.Zealot))
        {
            // Integer division halves the child count, e.g. 25 cells give a threshold of 12 empty
            // cells for Zealot's +5.
            if (Singleton<PlayManager>.Instance.GetEmptyCellCount() >= Singleton<PlayManager>.Instance.Cells.transform.childCount / 2)
            {
                // Assigns rather than adds, so Zealot's bonus is either 5 or 0 and is reevaluated
                // at every turn end.
                Singleton<PlayManager>.Instance.bonusBaseAttackPoint = 5;
                PetOnSkillEffect.Play();
            }
            else
                Singleton<PlayManager>.Instance.bonusBaseAttackPoint = 0;
        }

        if(ComparePetID(PetType.Zombie))
        {
            // Zombie's Level6 merge bonus from OnCellMerge therefore lasts only until the end of
            // that turn.
            Singleton<PlayManager>.Instance.bonusBaseAttackPoint = 0;
        }
    }

    /// <summary>
    /// IsBoss matters only to Zad's bonus and NyaNya's face; the other pets react the same to any
    /// kill.
    /// </summary>
    void OnIntruderDead(bool IsBoss)
    {
        if(ComparePetID(PetType.NoviceBoy))
        {
            Singleton<PlayManager>.Instance.EarnCoin += 20;
            ShowEmoticon(EmoticonType.Gold);
            goldParticle.Play();
            PetOnSkillEffect.Play();
        }
        else if (ComparePetID(PetType.NovicePriestess))
        {
            Singleton<PlayManager>.Instance.EarnCoin += 40;
            ShowEmoticon(EmoticonType.Gold);
            goldParticle.Play();
            PetOnSkillEffect.Play();
        }
        else if (ComparePetID(PetType.Zad))
        {
            // Zad stacks +1 per boss killed on top of the level-based start set in OnInit.
            if (IsBoss)
            {
                Singleton<PlayManager>.Instance.bonusBaseAttackPoint += 1;
                Singleton<GameUI>.Instance.AttackPointText.text = (petData.AttackPoint + (int)Singleton<PlayManager>.Instance.bonusBaseAttackPoint).ToString();

                PetOnSkillEffect.Play();
            }
        }
        else if (ComparePetID(PetType.Eris))
        {
            // Eris stacks +1 for every intruder killed, boss or not.
            Singleton<PlayManager>.Instance.bonusBaseAttackPoint += 1;
            Singleton<GameUI>.Instance.AttackPointText.text = (petData.AttackPoint + (int)Singleton<PlayManager>.Instance.bonusBaseAttackPoint).ToString();

            PetOnSkillEffect.Play();
        }
        else if (ComparePetID(PetType.Gumiho))
        {
            // Gumiho refills 30 mana per kill, in addition to its 25% hit on each new intruder.
            Singleton<ManaSystem>.Instance.FillMana(30);
            PetOnSkillEffect.Play();
        }
        else if(ComparePetID(PetType.NyaNya))
        {
            if (IsBoss)
                ShowEmoticon(EmoticonType.Love);
            else
                ShowEmoticon(EmoticonType.Joy);
        }
    }

    /// <summary>
    /// Random.Range with two floats can return 1, so a chance of 1 always succeeds; a chance of
    /// 0.15 succeeds about 15% of the time.
    /// </summary>
    bool GetChance(float chance)
    {
        return Random.Range(0f, 1f) <= chance;
    }

    /// <summary>
    /// Compares the pet's stored ID with the enum's integer value; petData must be non-null here.
    /// </summary>
    bool ComparePetID(PetType type)
    {
        return petData.petID == (int)type;
    }

    // Callback methods

    protected virtual void OnInit()
    {
        // Runs on PlayManager's OnInit event and applies each pet's one-time setup: item cost
        // changes, mana changes, starting attack bonuses and resisted boss skills. It uses two
        // separate if-chains, but as a pet has one ID, at most one branch across both chains sets
        // costs or mana.
        ShowEmoticon(EmoticonType.Joy);

        if (ComparePetID(PetType.ToolShopLady))
        {
            // 마나 물약 판매 비용 +10 (a resumed run's saved cost holds it already)
            if (!Singleton<GameParameter>.Instance.IsGameSaved)
                Singleton<PlayManager>.Instance.ItemManaPotionCost += 10;
            // Unlike the potion cost, the generation point is raised on resumed runs too.
            Singleton<UpgradeDataManager>.Instance.ManaPotionGenerationPoint += 10;
        }
        else if (ComparePetID(PetType.NoviceMagician))
        {
            // 초보자 메이지 소멸 비용 할인 5
            Singleton<PlayManager>.Instance.ItemDestroyerCost -= 5;
        }
        else if(ComparePetID(PetType.NoviceArcher))
        {
            // 초보 궁수 마나 생성량 +1
            Singleton<ManaSystem>.Instance.ManaGeneration++;        
        }
        else if(ComparePetID(PetType.PetTrainer))
        {
            // 펫 트레이너 강화 비용 5
            Singleton<PlayManager>.Instance.UpgraderGlowRate = 1;
            // Sets the upgrader cost to 5 outright, whatever it was before.
            Singleton<PlayManager>.Instance.ItemUpgraderCost = 5;
        }
        else if(ComparePetID(PetType.GreenHat))
        {
            // 그린 햇
            CenterCell.edgeSprite.sprite = specialCellEdge;
        }
        else if(ComparePetID(PetType.HeroMagician))
        {
            // 히어로 메이지
            Singleton<PlayManager>.Instance.ItemDestroyerCost -= 5;
            // HeroMagician cuts three item costs by 5 each; Eris repeats the same cuts below.
            Singleton<PlayManager>.Instance.ItemChangeCurrentCost -= 5;
            Singleton<PlayManager>.Instance.ItemUndoCost -= 5;
        }
        else if(ComparePetID(PetType.HeroPriestess))
        {
            // Raises the maximum mana used by the 60%, 50%, 25% and 15% mana checks elsewhere in
            // this class.
            Singleton<ManaSystem>.Instance.InitMaxMana += 50;
        }
        else if (ComparePetID(PetType.Zad))
        {
            // 자드 콤보 보너스 2배
            Singleton<PlayManager>.Instance.comboManager.petBonus = 2;
            // Zad starts with one attack point per full five intruder levels, e.g. level 12 gives
            // 12 / 5 = 2.
            Singleton<PlayManager>.Instance.bonusBaseAttackPoint = 
                (int)Singleton<PlayManager>.Instance.intruder.CurrentLevel / 5;
        }
        else if(ComparePetID(PetType.Eris))
        {
            Singleton<PlayManager>.Instance.ItemDestroyerCost -= 5;
            Singleton<PlayManager>.Instance.ItemChangeCurrentCost -= 5;
            Singleton<PlayManager>.Instance.ItemUndoCost -= 5;
            Singleton<ManaSystem>.Instance.InitMaxMana += 50;

            // Eris starts at the intruder level minus one, e.g. level 7 gives 6, and gains 1 more
            // per kill in OnIntruderDead.
            Singleton<PlayManager>.Instance.bonusBaseAttackPoint =
                (int)Singleton<PlayManager>.Instance.intruder.CurrentLevel - 1;
        }

        // A separate chain from the one above, holding the pets whose setup includes skill resists
        // or mana generation.
        if (ComparePetID(PetType.Beholder))
        {
            SkillResistList.Add((int)BossSkillType.ClearPlayerCells);
        }
        else if (ComparePetID(PetType.Necromancer))
        {
            // Assigns the generation rate instead of adding to it, as NoviceArcher's increment
            // does.
            Singleton<ManaSystem>.Instance.ManaGeneration = 1;

            Singleton<PlayManager>.Instance.ItemDestroyerCost -= 10;
            Singleton<PlayManager>.Instance.ItemChangeCurrentCost -= 10;
            Singleton<PlayManager>.Instance.ItemUndoCost -= 10;
        }
        else if(ComparePetID(PetType.Lich))
        {
            Singleton<ManaSystem>.Instance.ManaGeneration = 2;

            Singleton<PlayManager>.Instance.ItemDestroyerCost -= 10;
            Singleton<PlayManager>.Instance.ItemChangeCurrentCost -= 10;
            Singleton<PlayManager>.Instance.ItemUndoCost -= 10;
        }
        else if(ComparePetID(PetType.BlackDragon))
        {
            // Lets IsSkillResist report these three boss skills as resisted for BlackDragon.
            SkillResistList.Add((int)BossSkillType.NoMoreSpace);
            SkillResistList.Add((int)BossSkillType.ConvertToTrash);
            SkillResistList.Add((int)BossSkillType.ClearPlayerCells);
        }
    }

    // on Click
    public void ShowPetDesction()
    {
        // Opens the pet's description only while playing; the ability text is appended in red
        // through rich-text color tags.
        if (Singleton<PlayManager>.Instance.gameState == GameState.Playing)
        {
            ShowEmoticon(EmoticonType.QuestionMark);

            Singleton<ExplainPanel>.Instance.ShowTextWithImage(spriteRenderer.sprite, petData.explainText + "\n\n<color=red>" + petData.abilityText + "</color>");
        }
    }

    // before Apply Cell
    protected virtual void BeforeApplyCell()
    {
        // Pays HeroArcher 2 coins when the cell about to be placed, or its connected partner, is
        // Level6; a pair with two Level6 cells still pays 2.
        if(ComparePetID(PetType.HeroArcher))
        {
            if (Singleton<PlayManager>.Instance.nextCell.cellData == CellType.Level6
                || (Singleton<PlayManager>.Instance.nextCell.connectedNextCell != null &&
                Singleton<PlayManager>.Instance.nextCell.connectedNextCell.cellData == CellType.Level6))
            {
                goldParticle.Play();
                Singleton<PlayManager>.Instance.EarnCoin += 2;
                ShowEmoticon(EmoticonType.Gold);
                PetOnSkillEffect.Play();
            }
        }
    }

    /// <summary>
    /// Only ToolShopLady reacts, showing its face and effect.
    /// </summary>
    protected virtual void OnManaPotionUsed()
    {
        if (ComparePetID(PetType.ToolShopLady))
        {
            ShowEmoticon(EmoticonType.Love);
            PetOnSkillEffect.Play();
        }
    }

    protected virtual void OnReadyFireBall()
    {
        if(ComparePetID(PetType.NoviceMagician))
        {
            ShowEmoticon(EmoticonType.ExclamationMark);
            PetOnSkillEffect.Play();
        }
    }

    protected virtual void OnReadyUpgrader()
    {
        if (ComparePetID(PetType.PetTrainer))
        {
            ShowEmoticon(EmoticonType.ExclamationMark);
            PetOnSkillEffect.Play();
        }
    }


    /// <summary>
    /// Runs before each score calculation and sets the shared attack bonus from the current mana or
    /// intruder HP. Most cases assign the bonus outright, so it resets to 0 when the condition
    /// fails; Zad adds and subtracts instead, and Eris sets the score multiplier.
    /// </summary>
    protected virtual void BeforeCalculateScore()
    {
        switch ((PetType)petData.petID)
        {
            case PetType.HeroMagician:
                if (Singleton<ManaSystem>.Instance.IsFull)
                {
                    ShowEmoticon(EmoticonType.Attack);
                    Singleton<PlayManager>.Instance.bonusBaseAttackPoint = 15;
                    PetOnSkillEffect.Play();
                }
                else
                    Singleton<PlayManager>.Instance.bonusBaseAttackPoint = 0;
                break;
            case PetType.NoviceArcher:
                // With InitMaxMana 100, NoviceArcher's +5 applies while mana is 60 or less.
                if (Singleton<ManaSystem>.Instance.Mana <= Singleton<ManaSystem>.Instance.InitMaxMana * 0.6f)
                {
                    Singleton<PlayManager>.Instance.bonusBaseAttackPoint = 5;
                    ShowEmoticon(EmoticonType.Attack);
                    PetOnSkillEffect.Play();
                }
                else
                    Singleton<PlayManager>.Instance.bonusBaseAttackPoint = 0;
                break;
            case PetType.PetTrainer:
                // PetTrainer gets +10 once the intruder is at or below 30% HP, e.g. 30 of 100.
                if (Singleton<PlayManager>.Instance.intruder.CurrentHP <= Singleton<PlayManager>.Instance.intruder.CurrentMaxHP * 0.3f)
                {
                    Singleton<PlayManager>.Instance.bonusBaseAttackPoint = 10;
                    ShowEmoticon(EmoticonType.Attack);
                    PetOnSkillEffect.Play();
                }
                else
                    Singleton<PlayManager>.Instance.bonusBaseAttackPoint = 0;
                break;
            case PetType.RabbitMan:
                // RabbitMan is the reverse case, +10 while the intruder keeps at least half its
                // HP.
                if (Singleton<PlayManager>.Instance.intruder.CurrentHP >= Singleton<PlayManager>.Instance.intruder.CurrentMaxHP * 0.5f)
                {
                    Singleton<PlayManager>.Instance.bonusBaseAttackPoint = 10;
                    ShowEmoticon(EmoticonType.Attack);
                    PetOnSkillEffect.Play();
                }
                else
                    Singleton<PlayManager>.Instance.bonusBaseAttackPoint = 0;
                break;
            case PetType.HeroArcher:
                // Both HeroArcher checks add up, e.g. mana 20 of 100 and intruder HP 20 of 100
                // give 30; only one met gives 15.
                int bonus = 0;
                if (Singleton<ManaSystem>.Instance.Mana <= Singleton<ManaSystem>.Instance.InitMaxMana * 0.25f)
                {
                    bonus += 15;
                    ShowEmoticon(EmoticonType.Attack);
                    PetOnSkillEffect.Play();
                }
                if (Singleton<PlayManager>.Instance.intruder.CurrentHP <= Singleton<PlayManager>.Instance.intruder.CurrentMaxHP * 0.25f)
                {
                    bonus += 15;
                    ShowEmoticon(EmoticonType.Attack);
                    PetOnSkillEffect.Play();
                }

                Singleton<PlayManager>.Instance.bonusBaseAttackPoint = bonus;

                break;

            // 자드, intruder HP 50% 이상 +20
            // The +20 is added to and taken off the level and boss bonus that Zad stacks.
            case PetType.Zad:
                if (Singleton<PlayManager>.Instance.intruder.CurrentHP >= Singleton<PlayManager>.Instance.intruder.CurrentMaxHP * 0.5f)
                {
                    // With the OnInit value of 2, the first call at 60% HP gives 22, a second call
                    // at 60% keeps 22, and a drop to 40% brings it back to 2.
                    Singleton<PlayManager>.Instance.bonusBaseAttackPoint += zadHPBonus ? 0 : 20;
                    zadHPBonus = true;
                    ShowEmoticon(EmoticonType.Attack);
                    PetOnSkillEffect.Play();
                }
                else
                {
                    Singleton<PlayManager>.Instance.bonusBaseAttackPoint -= zadHPBonus ? 20 : 0;
                    zadHPBonus = false;
                }
                break;

            // 에리스, 마나 꽉차면 원래 점수의 x1.5
            case PetType.Eris:
                // Eris changes bonusScore, not the attack bonus, so its level and kill stacks stay
                // untouched.
                if(Singleton<ManaSystem>.Instance.IsFull)
                {
                    Singleton<PlayManager>.Instance.bonusScore = 1.5f;
                    ShowEmoticon(EmoticonType.Attack);
                    PetOnSkillEffect.Play();
                }
                else
                    Singleton<PlayManager>.Instance.bonusScore = 1f;
                break;
            // 뱀파이어
            case PetType.Vampire:
                // Vampire's +5 needs full mana; its merge handler fills 1 mana per merge until
                // then.
                if(Singleton<ManaSystem>.Instance.IsFull)
                {
                    Singleton<PlayManager>.Instance.bonusBaseAttackPoint = 5;
                    ShowEmoticon(EmoticonType.Attack);
                    PetOnSkillEffect.Play();
                }
                else
                    Singleton<PlayManager>.Instance.bonusBaseAttackPoint = 0;
                break;
            case PetType.Skeleton:
                // Skeleton's +10 needs mana at 15% of InitMaxMana or less, e.g. 15 of 100.
                if(Singleton<ManaSystem>.Instance.Mana <= Singleton<ManaSystem>.Instance.InitMaxMana * 0.15f)
                {
                    Singleton<PlayManager>.Instance.bonusBaseAttackPoint = 10;
                    ShowEmoticon(EmoticonType.Attack);
                    PetOnSkillEffect.Play();
                }
                else
                    Singleton<PlayManager>.Instance.bonusBaseAttackPoint = 0;
                break;
            case PetType.Beholder:
                // Beholder gets +30 when NextCellManager's CheckAllCellIsIsolate returns true, and
                // 0 otherwise.
                if(Singleton<NextCellManager>.Instance.CheckAllCellIsIsolate())
                {
                    Singleton<PlayManager>.Instance.bonusBaseAttackPoint = 30;
                    ShowEmoticon(EmoticonType.Attack);
                    PetOnSkillEffect.Play();
                }
                else
                    Singleton<PlayManager>.Instance.bonusBaseAttackPoint = 0;
                break;
        }      
    }

    /// <summary>
    /// Runs on each merge with the resulting cell. Cases that set the attack bonus overwrite it per
    /// merge, so a low-level merge can cancel the bonus from an earlier high-level one; the coin
    /// and mana cases leave the bonus alone.
    /// </summary>
    protected virtual void OnCellMerge(CellBehaviour cell)
    {
        switch ((PetType)petData.petID)
        {
            // ============ cell 머지

            // 서큐버스
            case PetType.Succubus:
                // Succubus ignores the merged cell and depends only on the intruder being at or
                // below half HP.
                if (Singleton<PlayManager>.Instance.intruder.CurrentHP <= Singleton<PlayManager>.Instance.intruder.CurrentMaxHP * 0.5f)
                {
                    Singleton<PlayManager>.Instance.bonusBaseAttackPoint = 8;
                    ShowEmoticon(EmoticonType.Love);
                    PetOnSkillEffect.Play();
                }
                else
                    Singleton<PlayManager>.Instance.bonusBaseAttackPoint = 0;
                break;
            // 네크로멘서
            case PetType.Necromancer:
                if (cell.cellData == CellType.Level3)
                {
                    Singleton<PlayManager>.Instance.bonusBaseAttackPoint = 5;
                    ShowEmoticon(EmoticonType.Attack);
                    PetOnSkillEffect.Play();
                }
                else
                    Singleton<PlayManager>.Instance.bonusBaseAttackPoint = 0;
                break;
            // 리치
            case PetType.Lich:
                if (cell.cellData == CellType.Level3 || cell.cellData == CellType.Level6)
                {
                    Singleton<PlayManager>.Instance.bonusBaseAttackPoint = 10;
                    ShowEmoticon(EmoticonType.Attack);
                    PetOnSkillEffect.Play();
                }
                else
                    Singleton<PlayManager>.Instance.bonusBaseAttackPoint = 0;
                break;
            // 뱀파이어
            case PetType.Vampire:
                // Adds 1 mana per merge only while mana is not yet full.
                if (!Singleton<ManaSystem>.Instance.IsFull)
                {
                    Singleton<ManaSystem>.Instance.FillMana(1);
                    ShowEmoticon(EmoticonType.Mana);
                    PetOnSkillEffect.Play();
                }
                break;
            // slime baby, 레벨 1 +5코인
            case PetType.SlimeBaby:
                // Only merges resulting in Level1 pay SlimeBaby.
                if(cell.cellData == CellType.Level1)
                {
                    Singleton<PlayManager>.Instance.EarnCoin += 5;
                    goldParticle.Play();
                    PetOnSkillEffect.Play();
                    ShowEmoticon(EmoticonType.Gold);
                }
                break;
            // zombie, level 6 merge bonus 6
            case PetType.Zombie:
                if (cell.cellData == CellType.Level6)
                {
                    ShowEmoticon(EmoticonType.Attack);
                    Singleton<PlayManager>.Instance.bonusBaseAttackPoint = 6;
                    PetOnSkillEffect.Play();
                }
                else
                    Singleton<PlayManager>.Instance.bonusBaseAttackPoint = 0;
                break;
            // 구울
            case PetType.Ghoul:
                if (cell.cellData == CellType.Level3)
                {
                    ShowEmoticon(EmoticonType.Attack);
                    Singleton<PlayManager>.Instance.bonusBaseAttackPoint = 3;
                    PetOnSkillEffect.Play();
                }
                else if (cell.cellData == CellType.Level6)
                {
                    ShowEmoticon(EmoticonType.Attack);
                    Singleton<PlayManager>.Instance.bonusBaseAttackPoint = 6;
                    PetOnSkillEffect.Play();
                }
                else
                    Singleton<PlayManager>.Instance.bonusBaseAttackPoint = 0;
                break;
            case PetType.Imp:
                // Relies on CellType's declared order: Level2 and below pay Imp 1 coin and clear
                // the bonus, higher levels give +2 attack.
                if (cell.cellData <= CellType.Level2)
                {
                    Singleton<PlayManager>.Instance.EarnCoin += 1;
                    goldParticle.Play();
                    Singleton<PlayManager>.Instance.bonusBaseAttackPoint = 0;
                    ShowEmoticon(EmoticonType.Gold);
                    PetOnSkillEffect.Play();
                }
                else if (cell.cellData > CellType.Level2)
                {
                    ShowEmoticon(EmoticonType.Attack);
                    Singleton<PlayManager>.Instance.bonusBaseAttackPoint = 2;
                    PetOnSkillEffect.Play();
                }
                break;
            // 고블린
            case PetType.Goblin:
                // Goblin mirrors Imp: higher levels pay the coin, while Level2 and below give the
                // +2.
                if (cell.cellData > CellType.Level2)
                {
                    Singleton<PlayManager>.Instance.EarnCoin += 1;
                    goldParticle.Play();
                    Singleton<PlayManager>.Instance.bonusBaseAttackPoint = 0;
                    ShowEmoticon(EmoticonType.Gold);
                    PetOnSkillEffect.Play();
                }
                else if (cell.cellData <= CellType.Level2)
                {
                    ShowEmoticon(EmoticonType.Attack);
                    Singleton<PlayManager>.Instance.bonusBaseAttackPoint = 2;
                    PetOnSkillEffect.Play();
                }
                break;
            // 농장의 젖소
            case PetType.FarmMilkCow:
                // Each merge has a 15% roll for 2 mana, drawn through GetChance.
                if (GetChance(0.15f))
                {
                    ShowEmoticon(EmoticonType.Mana);
                    Singleton<ManaSystem>.Instance.FillMana(2);
                    PetOnSkillEffect.Play();
                }
                break;
            // 초보 기사
            case PetType.NoviceKnight:
                // NoviceKnight is paid 5 coins for any merge at Level3 or below.
                if (cell.cellData <= CellType.Level3)
                {
                    Singleton<PlayManager>.Instance.EarnCoin += 5;
                    goldParticle.Play();
                    ShowEmoticon(EmoticonType.Gold);
                    PetOnSkillEffect.Play();
                }
                break;
            // 그린 햇
            case PetType.GreenHat:
                // A reference check, so only a merge landing on the marked center cell pays 80
                // coins.
                if(cell == CenterCell)
                {
                    Singleton<PlayManager>.Instance.EarnCoin += 80;
                    goldParticle.Play();
                    
                    ShowEmoticon(EmoticonType.Gold);
                    PetOnSkillEffect.Play();
                }
                break;
            // 히어로 기사
            case PetType.HeroKnight:
                // HeroKnight earns 10 coins on every merge, whatever the level.
                Singleton<PlayManager>.Instance.EarnCoin += 10;
                goldParticle.Play();
                ShowEmoticon(EmoticonType.Gold);
                PetOnSkillEffect.Play();
                break;

            case PetType.NyaNya:
                ShowEmoticon(EmoticonType.Attack);
                break;
        }
    }

    /// <summary>
    /// Subscribed in Awake but empty; being virtual, a subclass can override it.
    /// </summary>
    protected virtual void OnCellClear(CellBehaviour cell)
    {
    }

    /// <summary>
    /// Subscribed but empty; a subclass can override it.
    /// </summary>
    protected virtual void OnBeforeCellSummoning()
    {
    }

    protected virtual void OnDiamondCreated()
    {
        // Every pet shows the Diamond face; for VillageLady the Gold call below comes after it.
        ShowEmoticon(EmoticonType.Diamond);

        // 마을 아주머니
        if (ComparePetID(PetType.VillageLady))
        {
            Singleton<PlayManager>.Instance.EarnCoin += 5;

            goldParticle.Play();
            ShowEmoticon(EmoticonType.Gold);
            PetOnSkillEffect.Play();
        }
    }

    /// <summary>
    /// Runs on PlayManager's OnGenerateMana event and adds extra mana on top of it for three pets.
    /// </summary>
    protected virtual void OnGenerateMana()
    {
        if(ComparePetID(PetType.NovicePriestess))
        {
            // NovicePriestess only tops up while mana is at or below half, e.g. 50 of an
            // InitMaxMana of 100.
            if (Singleton<ManaSystem>.Instance.Mana <= Singleton<ManaSystem>.Instance.InitMaxMana * 0.5f)
            {
                Singleton<ManaSystem>.Instance.FillMana(2);
                ShowEmoticon(EmoticonType.Mana);
                PetOnSkillEffect.Play();
            }
        }
        else if(ComparePetID(PetType.HeroPriestess))
        {
            // HeroPriestess adds 2 mana every time, without a condition.
            Singleton<ManaSystem>.Instance.FillMana(2);
            ShowEmoticon(EmoticonType.Mana);
            PetOnSkillEffect.Play();
        }
        else if(ComparePetID(PetType.Succubus))
        {
            // Succubus shares the half-HP condition with its merge bonus.
            if (Singleton<PlayManager>.Instance.intruder.CurrentHP <= Singleton<PlayManager>.Instance.intruder.CurrentMaxHP * 0.5f)
            {
                Singleton<ManaSystem>.Instance.FillMana(2);
                ShowEmoticon(EmoticonType.Mana);
                PetOnSkillEffect.Play();
            }
        }
    }

    /// <summary>
    /// Subscribed but empty; a subclass can override it.
    /// </summary>
    protected virtual void BeforeGameOver()
    {
    }

    /// <summary>
    /// Reacts to a finished combo of comboCount chains; pets without a branch of their own only get
    /// a Gold face on combos above 1, with no coins.
    /// </summary>
    protected virtual void AfterComboEffect(int comboCount)
    {
        // NoviceBoy only ever gets the Joy face.
        if (ComparePetID(PetType.NoviceBoy))
        {
            ShowEmoticon(EmoticonType.Joy);
        }
        else if(ComparePetID(PetType.HeroKnight))
        {
            // A combo of 1 gives HeroKnight no face and no mana.
            if (comboCount == 2)
            {
                ShowEmoticon(EmoticonType.Joy);
            }
            else if (comboCount == 3)
            {
                ShowEmoticon(EmoticonType.Love);
            }
            else if (comboCount >= 4)
            {
                ShowEmoticon(EmoticonType.Embarrassed);
            }
            if(comboCount >= 2)
            {
                // Mana grows with the combo, e.g. a 4-combo fills 20.
                Singleton<ManaSystem>.Instance.FillMana(comboCount * 5);
            }
        }
        else if(ComparePetID(PetType.Zad))
        {
            if(comboCount >= 2)
            {
                ShowEmoticon(EmoticonType.Saying);
            }
        }
        else if(ComparePetID(PetType.Thief))
        {
            if(comboCount >= 3)
            {
                ShowEmoticon(EmoticonType.Gold);
                // Thief earns from a 3-combo up: 3 gives 30 coins, 5 gives 90.
                Singleton<PlayManager>.Instance.EarnCoin += (comboCount - 2)  * 30;
                goldParticle.Play();
            }
        }
        else if(comboCount > 1)
        {
            ShowEmoticon(EmoticonType.Gold);
        }
    }

    /// <summary>
    /// Only one balloon runs at a time: a running coroutine is stopped before the new text and
    /// timer start.
    /// </summary>
    void ShowTextBallon(string text, float time)
    {
        if (ieTextBallon != null)
            StopCoroutine(ieTextBallon);

        this.BallonText.text = text;
        ieTextBallon = IEShowTextBallon(time);
        StartCoroutine(ieTextBallon);
    }

    /// <summary>
    /// Shows the balloon with a 0.5 second punch-scale animation, then after the given time hides
    /// it and returns to Idle.
    /// </summary>
    IEnumerator IEShowTextBallon(float time)
    {
        animator.Play("Skill");
        BallonImage.gameObject.SetActive(true);
        iTween.PunchScale(BallonImage.gameObject, new Vector3(1.2f, 1.2f, 1.2f), 0.5f);
        yield return new WaitForSeconds(time);
        animator.Play("Idle");
        BallonImage.gameObject.SetActive(false);
    }

    /// <summary>
    /// Repeated calls cancel the pending EndEmoticon, so Idle returns 3 seconds after the last
    /// call, matching the 3 seconds passed to GameUI.
    /// </summary>
    void ShowEmoticon(EmoticonType type)
    {
        Singleton<GameUI>.Instance.ShowEmoticon(type, 3f);
        CancelInvoke("EndEmoticon");
        animator.Play("Skill");
        Invoke("EndEmoticon", 3);
    }

    /// <summary>
    /// Called through Invoke by name, so renaming it requires updating both strings in
    /// ShowEmoticon.
    /// </summary>
    void EndEmoticon()
    {
        animator.Play("Idle");
    }
}
