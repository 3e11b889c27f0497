/*
 * Runs one match-and-merge board game scene: it sets up or resumes a game, places the next cells
 * on the board, resolves chains of merges, runs the intruder's turn, and saves after each step. A
 * placement starts in ApplyCellData, which snapshots the board for undo and then drives
 * ApplyCellDataCoroutine. That coroutine calls CheckCanMergeData to fill the shared matchList,
 * StartCellMerge to score and merge it, and the merge and clear animation coroutines, which signal
 * completion through the Merging flag. Items (fireball, undo, upgrader, change, mana potion) move
 * gameState to ItemUsing and are finished either directly or by a tap handled in Update. Score,
 * coins and diamonds go through properties that refresh the UI and persist data, and many
 * System.Action hooks let other components react to each stage of a turn.
 */
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Scene-wide game controller reached as Singleton&lt;PlayManager&gt;.Instance; other components
/// read its gameState and subscribe to its hooks.
/// </summary>
public class PlayManager : Singleton<PlayManager>
{
    /// <summary>
    /// Plain configuration value; nothing in this class reads it.
    /// </summary>
    public int prefabSortingOrder = 110;
    public PlayerController player;
    public FireBallManager fireBallManager;
    public ComboManager comboManager;

    /// <summary>
    /// Gates input and items: items start only in Playing, Update acts only in ItemUsing, and
    /// nothing happens in GameOver.
    /// </summary>
    public GameState gameState;

    /// <summary>
    /// Shared scratch list: CheckCanMergeData fills it and StartCellMerge and the animation
    /// coroutines read and clear it, so only one merge can be resolved at a time.
    /// </summary>
    public List<CellBehaviour> matchList = new List<CellBehaviour>();

    public NextCellBehaviour nextCell;

    /// <summary>
    /// Board cell the next cell will be placed on, or the cell just upgraded;
    /// ApplyCellDataCoroutine merges starting from it.
    /// </summary>
    public CellBehaviour SelectedCell;

    public Color ClearCellColor = Color.white;

    /// <summary>
    /// Seconds the clear effects play before mana and summoning are applied; merges wait a sixth of
    /// it (0.05 s at the default 0.3).
    /// </summary>
    public float animationDelay = 0.3f;
    /// <summary>
    /// Pause between successive merges of one chain, so each step of a combo is visible.
    /// </summary>
    public float cellBreakDelay = 0.3f;

    /// <summary>
    /// Fraction of the final score paid out as coins in normal mode; see OnGameOver.
    /// </summary>
    public ObscuredFloat CoinMakeRate = 0.05f;
    /// <summary>
    /// Coins from score in the last OnGameOver, kept public so the result screen can read it.
    /// </summary>
    public ObscuredInt CoinAmount = 0;

    public GameObject Cells;
    public string ShareMessage = string.Empty;

    public ItemType currentItem;

    public IntruderManager intruder;

    public Pet pet;
    public BossSkillManager bossSkillManager;
    public ClearEffectPool clearEffectPool;
    public EffectCellPool effectCellPool;

    /// <summary>
    /// Factor the upgrader's diamond cost is multiplied by after each use: 2, 4, 8 with the default
    /// 2.
    /// </summary>
    public ObscuredInt UpgraderGlowRate = 2;

    public System.Action OnInit;
    public System.Action<CellBehaviour> OnMerge;
    public System.Action<CellBehaviour> OnClear;
    public System.Action BeforeSummoning;
    public System.Action BeforeGameOver;
    public System.Action BeforeApplyCell;
    public System.Action OnGenerateMana;
    public System.Action<int> AfterComboEffect;
    public System.Action OnDiamondCreated;
    public System.Action OnManaPotionUsed;
    public System.Action OnReadyFireBall;
    public System.Action OnReadyUpgrader;
    public System.Action BeforeCalculateScore;
    public System.Action OnTurnEnd;
    public System.Action<bool> OnIntruderDead;
    public System.Action OnGoldEarn;
    public System.Action OnUseSkill;
    public System.Action OnNewIntruder;
    public System.Action OnIntruderSkillActivate;
    public System.Action AfterCellDestroy;
    public System.Action OnTurnStart;
    /// <summary>
    /// Multiplier applied to every merge score in GetScoring.
    /// </summary>
    public ObscuredFloat bonusScore = 1f;
    /// <summary>
    /// Added to the pet's attack point in both the score formula and the attack text.
    /// </summary>
    public ObscuredInt bonusBaseAttackPoint = 0;
    //Hard Mode
    public float HardModeManaUsingAmount = 5f;
    /// <summary>
    /// Compared against Random.Range(0, 100), so it is a percentage: 0.01 means about one turn in
    /// ten thousand.
    /// </summary>
    public ObscuredFloat EffectiveManaRecoverChance = 0.01f;

    /// <summary>
    /// Continues used this run; 0 offers the continue panel at game over, anything else ends the
    /// game. Saved as AdWatched.
    /// </summary>
    ObscuredInt continueCount = 0;
    /// <summary>
    /// Gold picked up during this run, paid into the wallet only at game over.
    /// </summary>
    ObscuredInt EarnedCoin = 0;

    /// <summary>
    /// Backing fields for the item costs; use the properties so the skill button labels stay in
    /// sync.
    /// </summary>
    ObscuredInt itemChangeCurrentCost = 45;
    ObscuredInt itemDestroyerCost = 55;
    ObscuredInt itemUndoCost = 40;
    ObscuredInt itemUpgraderCost = 2;
    ObscuredInt itemManaPotionCost = 100;
    ObscuredInt score = 0;
    /// <summary>
    /// Merges in the current placement; reset each turn, raised before scoring, so the first merge
    /// scores with 1 and the second with 2.
    /// </summary>
    int comboCount = 0;
    /// <summary>
    /// Board, next-cell, score and gold snapshot used by the undo item, plus a reserved next-cell
    /// pair that is replayed after an undo.
    /// </summary>
    PreviousData prevData = new PreviousData();
    
    /// <summary>
    /// Set once the running score passes the stored best; from then on the best-score label shows
    /// the running score.
    /// </summary>
    public bool HighScoreRecorded = false;
    /// <summary>
    /// Cell values of each merge in this turn, in order, checked for special combos after the chain
    /// ends.
    /// </summary>
    List<int> comboNumbers = new List<int>();

    public bool TutorialProccessing;

    /// <summary>
    /// Each cost property writes its field and refreshes the label of a fixed skill button: 0
    /// potion, 1 destroyer, 2 change, 3 undo, 4 upgrader.
    /// </summary>
    public int ItemChangeCurrentCost
    {
        get { return itemChangeCurrentCost; }
        set
        {
            itemChangeCurrentCost = value;
            Singleton<GameUI>.Instance.SkillButtons[2].SetCostText(itemChangeCurrentCost);
        }
    }

    public int ItemDestroyerCost
    {
        get { return itemDestroyerCost; }
        set
        {
            itemDestroyerCost = value;
            Singleton<GameUI>.Instance.SkillButtons[1].SetCostText(itemDestroyerCost);
        }
    }

    public int ItemUndoCost
    {
        get { return itemUndoCost; }
        set
        {
            itemUndoCost = value;
            Singleton<GameUI>.Instance.SkillButtons[3].SetCostText(itemUndoCost);
        }
    }
    public int ItemUpgraderCost
    {
        get { return itemUpgraderCost; }
        set
        {
            itemUpgraderCost = value;
            Singleton<GameUI>.Instance.SkillButtons[4].SetCostText(itemUpgraderCost);
        }
    }

    public int ItemManaPotionCost
    {
        get { return itemManaPotionCost; }
        set
        {
            itemManaPotionCost = value;
            Singleton<GameUI>.Instance.SkillButtons[0].SetCostText(itemManaPotionCost);
        }
    }
    void OnHightScore()
    {
        HighScoreRecorded = true;
    }
    /// <summary>
    /// Setter refreshes the score label and latches HighScoreRecorded the first time a positive
    /// score beats the stored best of the current mode. After that the best label tracks every
    /// change, including drops.
    /// </summary>
    public int Score
    {
        get { return score; }
        set
        {
            score = value;
            Singleton<GameUI>.Instance.ScoreText.text = score.ToString("N0");
            // The high-score check compares with the best of the mode being played.
            if (score > 0 && (Singleton<GameParameter>.Instance.HardModeStarted ? Singleton<GameParameter>.Instance.playerData.HardModeScore : Singleton<GameParameter>.Instance.playerData.HighScore) < score && !HighScoreRecorded)
            {
                OnHightScore();
            }
            if (HighScoreRecorded)
                Singleton<GameUI>.Instance.HighScoreText.text = score.ToString("N0");
        }
    }


    /// <summary>
    /// Reads and writes the saved wallet directly; setting it animates the label from the old value
    /// and saves asset data at once.
    /// </summary>
    public int Coin
    {
        get
        {
            return Singleton<GameParameter>.Instance.playerData.Coin;
        }
        set
        {
            int bfCoin = Singleton<GameParameter>.Instance.playerData.Coin;
            Singleton<GameParameter>.Instance.playerData.Coin = value;
            StartCoroutine(CoinValueChangeAni(bfCoin, 0.5f));
            Singleton<GameParameter>.Instance.SaveAssetData();
        }
    }
    /// <summary>
    /// Setter also calls SaveGame, so each gold pickup is persisted mid-turn (SaveGame skips once
    /// the game is over).
    /// </summary>
    public int EarnCoin
    {

        get { return EarnedCoin; }
        set {
            int bfCoin = this.EarnedCoin;
            EarnedCoin = value;
            // Only an increase to a total above zero plays the gain effect. Any other change
            // updates the text directly.
            if (bfCoin < EarnCoin && EarnedCoin > 0)
            {
                if (OnGoldEarn != null)
                    OnGoldEarn();
                StartCoroutine(EarnedCoinValueChangeAni(bfCoin, 0.5f));
            }
            else
                Singleton<GameUI>.Instance.EarnCoinText.text = EarnedCoin.ToString("N0");
            SaveGame();
        }
    }

    /// <summary>
    /// Counts the coin label from the old value up to the current Coin over scoringTime seconds of
    /// frame time, e.g. 100 to 200 shows 150 after 0.25 s of 0.5 s. The last line snaps to the
    /// exact value whatever the last frame's step was.
    /// </summary>
    IEnumerator CoinValueChangeAni(int startCoinAmount, float scoringTime)
    {
        Singleton<GameUI>.Instance.CoinText.text = startCoinAmount.ToString("N0");
        float deltaTime = 0f;
        yield return new WaitForEndOfFrame();
        while (deltaTime < scoringTime)
        {
            deltaTime += Time.deltaTime;
            Singleton<GameUI>.Instance.CoinText.text = ((deltaTime / scoringTime) * (Coin - startCoinAmount) + startCoinAmount).ToString("N0");
            yield return new WaitForEndOfFrame();
        }
        Singleton<GameUI>.Instance.CoinText.text = Coin.ToString("N0");
        yield return new WaitForEndOfFrame();
    }

    /// <summary>
    /// Gold gain effect: floats the change above the coin box, shakes and opens it, and plays coin
    /// particles. A gain of more than 1 counts up in 0.1 s steps with a tick sound each step; a
    /// gain of 1 or less gets a single burst and sound.
    /// </summary>
    IEnumerator EarnedCoinValueChangeAni(int startCoinAmount, float scoringTime)
    {
        Singleton<GameUI>.Instance.EarnCoinText.text = startCoinAmount.ToString("N0");
        float deltaTime = 0f;
        // Difference read after the new total is stored; e.g. 10 to 30 gives 20, shown as "+20".
        int amount = (EarnCoin - startCoinAmount);
        string text = (amount < 0 ? "-" : "+") + amount;
        Singleton<GameUI>.Instance.ShowColorText(text, GoldCoinBoxAni.transform.position, Color.yellow, 0f, 0f);
        iTween.ShakeScale(GoldCoinBoxAni.gameObject, Vector3.one*1.2f, 0.5f);
        yield return new WaitForEndOfFrame();
        GoldCoinBoxAni.Play("Open");
        if (EarnCoin - startCoinAmount > 1)
        {
            var em = GetCoinEffect.emission;
            em.rateOverTime = 8;
            GetCoinEffect.Play();
            while (deltaTime < scoringTime)
            {
                deltaTime += 0.1f;
                // Linear count-up per step: 10 to 30 over 0.5 s shows 14 after the first 0.1 s
                // step.
                Singleton<GameUI>.Instance.EarnCoinText.text = ((deltaTime / scoringTime) * (EarnCoin - startCoinAmount) + startCoinAmount).ToString("N0");
                Singleton<AudioManager>.Instance.PlaySFX(SFXType.UI_COIN_COUNT,1f);
                yield return new WaitForSeconds(0.1f);
            }
        }
        else
        {
            var em = GetCoinEffect.emission;
            em.rateOverTime = 2;
            GetCoinEffect.Play();
            Singleton<AudioManager>.Instance.PlaySFX(SFXType.UI_COIN_COUNT, 1f);
            yield return new WaitForSeconds(0.5f);
        }
        // Snaps to the exact total, then the box goes back to idle after half a second.
        Singleton<GameUI>.Instance.EarnCoinText.text = EarnCoin.ToString("N0");
        yield return new WaitForSeconds(0.5f);
        GoldCoinBoxAni.Play("Idle");
        
    }

    /// <summary>
    /// Same count-up as CoinValueChangeAni, applied to the diamond label.
    /// </summary>
    IEnumerator DiaValueChangeAni(int startAmount, float scoringTime)
    {
        Singleton<GameUI>.Instance.DiaText.text = startAmount.ToString("N0");
        float deltaTime = 0f;
        yield return new WaitForEndOfFrame();
        while (deltaTime < scoringTime)
        {
            deltaTime += Time.deltaTime;
            Singleton<GameUI>.Instance.DiaText.text = ((deltaTime / scoringTime) * (Diamond - startAmount) + startAmount).ToString("N0");
            yield return new WaitForEndOfFrame();
        }
        Singleton<GameUI>.Instance.DiaText.text = Diamond.ToString("N0");
        yield return new WaitForEndOfFrame();
    }

    /// <summary>
    /// Setter clamps the saved amount at 0 before animating and saving, so a spend larger than the
    /// balance leaves 0.
    /// </summary>
    public int Diamond
    {
        get { return Singleton<GameParameter>.Instance.playerData.Diamond; }
        set {
            int bfAmount = Singleton<GameParameter>.Instance.playerData.Diamond;
            Singleton<GameParameter>.Instance.playerData.Diamond = value;
            if (Singleton<GameParameter>.Instance.playerData.Diamond < 0)
                Singleton<GameParameter>.Instance.playerData.Diamond = 0;
            StartCoroutine(DiaValueChangeAni(bfAmount, 0.5f));
            Singleton<GameParameter>.Instance.SaveAssetData();
        }
    }

    public ParticleSystem UpgraderEffect;
    public ParticleSystem ChangerEffect;
    public ParticleSystem ItemUndoEffect;
    public ParticleSystem GetCoinEffect;
    
    public Animator GoldCoinBoxAni;

    /// <summary>
    /// Rebuilds a saved normal-mode game. Saved array index i is the Cells child at index i, so
    /// board order must match between SaveGame and here.
    /// </summary>
    void LoadSavedGameData()
    {
        PlayData playData = new PlayData();

        Singleton<GameParameter>.Instance.LoadSavedGame(ref playData);
        Score = playData.SavedScore;
        for (int i = 0; i < playData.CellData.Length; i++)
        {
            CellBehaviour cell = Cells.transform.GetChild(i).GetComponent<CellBehaviour>();
            cell.SetCellData(playData.CellData[i], false);
            // Bit i of IceCellData marks an ice cell; it takes precedence, and a stone cell is
            // created only when there is no ice, with its saved turn count.
            if ((playData.IceCellData & (1 << i)) > 0){
                bossSkillManager.CreateCell((BossSkillType.IceCell), cell);
            }else
            if(playData.StoneCellData[i] > 0){
                
                bossSkillManager.CreateCell((BossSkillType.StoneCell), cell, playData.StoneCellData[i]);
            }   
             
        }
        // A first next-cell value of 0 means none was saved, so a fresh random pair is rolled
        // instead.
        if(playData.NextCellData[0] != 0)
        {
            Singleton<NextCellManager>.Instance.SetCurrentData(new int[] { playData.NextCellData[0], playData.NextCellData[1] });
            Singleton<NextCellManager>.Instance.GenerateNextCell(new int[] { playData.NextCellData[0], playData.NextCellData[1] });
        }
        else 
        {
            Singleton<NextCellManager>.Instance.RandomGenerate(0, -1);
        }
        Singleton<ManaSystem>.Instance.SetMana(playData.SavedMana);
        
        // Restoring costs through the properties also updates the skill button labels.
        ItemManaPotionCost = playData.SavedItemPotionCost;
        ItemUpgraderCost = playData.SavedItemUpgraderCost;
        
        bossSkillManager.skillCoolTimeCount = playData.CurrentIntruderSkillCoolTime;
        
        // Brings back the intruder's identity, HP, level, the following intruder and its attack
        // gauge.
        intruder.Initialize(playData.CurrentIntruderPetID, playData.CurrentIntruderHP, playData.CurrentIntruderLevel, playData.NextIntruderID, playData.AttackGageAmount);
       
        EarnedCoin = playData.EarnedCoin;
        Singleton<GameUI>.Instance.EarnCoinText.text = EarnedCoin.ToString("N0");

        if (playData.ManaReduceAmount > 0)
        {
            bossSkillManager.ReduceManaGeneration(playData.ManaReduceAmount);
        }
        if (playData.SilencedSkillData > 0)
        {
            bossSkillManager.SilenceSkill(playData.SilencedSkillData, playData.SilenceDuration);
        }

        // Both HP values are set before the bar is redrawn, so it shows the saved ratio.
        player.InitHP = playData.PlayerInitHP;
        player.CurrentHP = playData.PlayerCurrentHP;
        player.UpdateHPBar();

        // A saved shield is recreated; otherwise the guard state is restored from saved data and
        // the shield flag cleared.
        if (playData.ShieldCreated)
        {
            Singleton<WeaponGuardManager>.Instance.CreateShield();
        }else
        {
            Singleton<WeaponGuardManager>.Instance.SetGuardData(playData.AttackBlock);
            Singleton<WeaponGuardManager>.Instance.ShieldCreated = false;
        }

        //Continue when start
        if(playData.AdWatched)
        {
            continueCount = 1;
        }
        else
            continueCount = 0;
    }

    /// <summary>
    /// Scene setup. Costs are pushed to the buttons, intruder events are forwarded to this class's
    /// hooks, a baseline undo snapshot is taken, and every cell gets all character prefabs. Then a
    /// saved game is resumed or a new one begun, OnInit fires, and hard mode adjustments come last.
    /// </summary>
    protected override void Start()
    {
        if (Singleton<GameParameter>.Instance.HardModeStarted)
            Singleton<GameUI>.Instance.HighScoreText.text = Singleton<GameParameter>.Instance.playerData.HardModeScore.ToString("N0");
        else
            Singleton<GameUI>.Instance.HighScoreText.text = Singleton<GameParameter>.Instance.playerData.HighScore.ToString("N0");
        Singleton<GameUI>.Instance.CoinText.text = Singleton<GameParameter>.Instance.playerData.Coin.ToString("N0");
        Singleton<GameUI>.Instance.DiaText.text = Singleton<GameParameter>.Instance.playerData.Diamond.ToString("N0");
        
        
        Singleton<GameUI>.Instance.ScoreText.text = "0";

        // Assigning the fields to their own properties only refreshes the button cost labels; the
        // potion cost is set later in each branch.
        ItemDestroyerCost = itemDestroyerCost;
        ItemUndoCost = itemUndoCost;
        ItemChangeCurrentCost = itemChangeCurrentCost;
        ItemUpgraderCost = itemUpgraderCost;

        EarnedCoin = 0;

        intruder.OnDead += (isBoss) => { if (OnIntruderDead != null) OnIntruderDead(isBoss); };
        intruder.OnNewIntruder += OnNewIntruder;
        // Subscribes to the intruder present now; a later intruder object would need its own
        // subscription.
        intruder.CurrentIntruder.OnIntruderSkillActivate += OnIntruderSkillActivate;

        // Fills the undo snapshot with the starting board so an early undo has data to restore.
        for (int i = 0; i < prevData.prevCellDatas.Length; i++)
        {
            prevData.prevCellDatas[i] = (int)Cells.transform.GetChild(i).GetComponent<CellBehaviour>().cellData;
        }
        
        // Undo stays disabled until a move or item creates something to undo.
        Singleton<GameUI>.Instance.SkillButtons[3].SetInteractable(false);

        Singleton<AudioManager>.Instance.PlayRandomBGM();

        // Each cell gets one instance of every character prefab, parented at its character slot's
        // origin, so switching a cell's look needs no instantiation at runtime.
        for (int i = 0; i < Cells.transform.childCount; i++)
        {
            CellBehaviour cell = Cells.transform.GetChild(i).GetComponent<CellBehaviour>();
            for (int k = 0; k < Singleton<SpriteData>.Instance.CellCharacters.Length; k++)
            {
                GameObject characterObject = Instantiate(Singleton<SpriteData>.Instance.CellCharacters[k]);
                characterObject.transform.SetParent(cell.character.transform);
                characterObject.transform.localPosition = Vector3.zero;
            }
        }
        // Saves are only resumed in normal mode; hard mode always starts fresh.
        if (Singleton<GameParameter>.Instance.IsGameSaved && !Singleton<GameParameter>.Instance.HardModeStarted)
            LoadSavedGameData();
        else
        {
            // New game: first intruder at level 1, starting mana, base potion cost, full pet HP
            // and a starting guard.
            intruder.Initialize(1, -1, 1, 0, -1);
            Singleton<NextCellManager>.Instance.RandomGenerate(0, -1);
            Singleton<ManaSystem>.Instance.SetMana(Singleton<ManaSystem>.Instance.InitMana);
            ItemManaPotionCost = 100;

            player.SetHP(pet.petData.PetHP, pet.petData.PetHP);

            Singleton<WeaponGuardManager>.Instance.MakeGuard(1);
        }

        if (OnInit != null)
            OnInit();

        // Runs after OnInit so hard mode always begins with full mana, overriding any subscriber
        // changes; normal mode re-applies the current mana, presumably to refresh its display.
        if (Singleton<GameParameter>.Instance.HardModeStarted)
        {
            Singleton<ManaSystem>.Instance.SetMana(Singleton<ManaSystem>.Instance.InitMaxMana);
            Singleton<GameUI>.Instance.AttackPointText.text = "0";
            UpdateAttackPointText();
        }
        else
        {
            Singleton<ManaSystem>.Instance.SetMana(Singleton<ManaSystem>.Instance.Mana);
            UpdateAttackPointText();
        }
    }
    public void UpdateAttackPointText()
    {
        Singleton<GameUI>.Instance.AttackPointText.text = (pet.petData.AttackPoint+bonusBaseAttackPoint).ToString();
    }
    /// <summary>
    /// Asks for confirmation; RunRestart receives the answer.
    /// </summary>
    public void GameRestart()
    {
        Singleton<AnalyticsManager>.Instance.ReportAppEvent("RestartGame");
        Singleton<GameUI>.Instance.messageBoxPanel.ResultCallback = RunRestart;
        Singleton<GameUI>.Instance.messageBoxPanel.ContentText.text = Singleton<TextDataManager>.Instance.GetText("UI_TEXT_QUIT_WARNNING");
        Singleton<GameUI>.Instance.messageBoxPanel.Show();
        
    }

    /// <summary>
    /// On confirm, drops the save, counts a play and reloads the active scene once the interstitial
    /// ad callback fires.
    /// </summary>
    public void RunRestart(bool IsRun)
    {
        if(IsRun)
        {
            Singleton<GameParameter>.Instance.IsGameSaved = false;
            Singleton<GameParameter>.Instance.PlayCount++;
            
            Singleton<ADManager>.Instance.ShowRandomInterstitialAds((x) => SceneManager.LoadScene(SceneManager.GetActiveScene().name));
        }
    }

    /// <summary>
    /// Confirmation before leaving to the lobby; the current game is discarded.
    /// </summary>
    public void ToLobby()
    {
        Singleton<GameUI>.Instance.messageBoxPanel.ResultCallback = RunToLobby;
        Singleton<GameUI>.Instance.messageBoxPanel.ContentText.text = Singleton<TextDataManager>.Instance.GetText("UI_TEXT_QUIT_WARNNING");
        Singleton<GameUI>.Instance.messageBoxPanel.Show();
    }

    public void RunToLobby(bool IsRun)
    {
        if(IsRun)
        {
            Singleton<GameParameter>.Instance.IsGameSaved = false;
            SceneManager.LoadScene("Lobby");
        }
    }

    /// <summary>
    /// Confirmation before leaving; SaveExit stores the game first so it can be resumed.
    /// </summary>
    public void ExitWithSave()
    {
        Singleton<GameUI>.Instance.messageBoxPanel.ResultCallback = SaveExit;
        Singleton<GameUI>.Instance.messageBoxPanel.ContentText.text = Singleton<TextDataManager>.Instance.GetText("UI_TEXT_EXIT_WITH_SAVING");
        Singleton<GameUI>.Instance.messageBoxPanel.Show();
    }

    public void SaveExit(bool IsRun)
    {
        if (IsRun)
        {
            SaveGame();
            SceneManager.LoadScene("Lobby");
        }
    }

    public void ShareScore()
    {
    }

    /// <summary>
    /// Sets the selected cell's value directly; nothing happens if no cell is selected.
    /// </summary>
    public void SetCellData(int data)
    {
        if (SelectedCell != null)
        {
            SelectedCell.SetCellData(data, false);
        }
    }


    /// <summary>
    /// Round clear: every non-empty cell in list except index 0 and the target itself gets a white
    /// burst and is cleared, then the target gets a burst in its character colour. After
    /// animationDelay the mode's mana bonus applies, and if IsScoring summoning is fed with the
    /// given score. Merging goes false at the end, which releases the waiting caller.
    /// </summary>
    IEnumerator StartClearingRoundCells(List<CellBehaviour> list, CellBehaviour target, int score, bool IsScoring = true)
    {
        Merging = true;
        if (OnClear != null)
            OnClear(target);
        List<EffectCell> cells = new List<EffectCell>();
        // Loops down to index 1 only; callers pass matchList itself, so list[i] and matchList[i]
        // are the same cell.
        for(int i = list.Count -1; i > 0; i--)
        {
            if (list[i].cellData == 0) continue;
            var effectCell = effectCellPool.GetObject();
            effectCell.Setting(list[i].transform.position, Color.white);
            cells.Add(effectCell);
            matchList[i].CellClear(false);
        }
        var target_cell = effectCellPool.GetObject();
        
        // Any exception while reading the target's character colour is swallowed, and the target
        // effect is still queued.
        try
        {
            target_cell.Setting(target.transform.position, target.character.CurrentCharacter.GetComponent<CharacterProperty>().characterColor);
        }catch
        {
        }
        cells.Add(target_cell);

        target.CellClear(false);
        for (int i = 0; i < cells.Count; i++)
            cells[i].StartEffect();
        yield return new WaitForSeconds(animationDelay);

        if (Singleton<GameParameter>.Instance.HardModeStarted)
            Singleton<ManaSystem>.Instance.FillMana(HardModeManaUsingAmount);
        else if (Singleton<UpgradeDataManager>.Instance.HasDrangonsLairBonus)
        {
            Singleton<ManaSystem>.Instance.FillMana(Singleton<UpgradeDataManager>.Instance.DragonLairFillMana);
            EarnCoin += Singleton<UpgradeDataManager>.Instance.DragonLairEarnGold;
        }

        if (IsScoring)
        {
            // Round clears always feed summoning with 6 as the first argument, whatever the
            // cleared values were.
            intruder.AddSummoningMonster(6, score);
        }


        Merging = false;
        yield return new WaitForEndOfFrame();
    }
    /// <summary>
    /// Merge animation: clears every matched cell except the target, plays bursts in the target's
    /// colour, feeds summoning, and for values below 7 flips the target to show value + 1. A 7 is
    /// not raised and leaves Merging true, so the caller continues straight into a round clear.
    /// </summary>
    IEnumerator StartCellMergeAnimation(List<CellBehaviour> list, CellBehaviour target, int currentScore, bool IsScoring = true)
    {
        
        Merging = true;

        // Taken before the flip: a merge of three 3s feeds summoning with 2 and turns the target
        // into a 4.
        int value = target.cellData;
        List<EffectCell> cells = new List<EffectCell>();
        for (int i = 0; i < matchList.Count; i++)
        {
            if (target != matchList[i])
                matchList[i].CellClear(false);
        }
        for (int i=list.Count-1; i > 0; i--)
        {
            var effectCell = effectCellPool.GetObject();
            effectCell.Setting(list[i].transform.position, target.character.CurrentCharacter.GetComponent<CharacterProperty>().characterColor);
            cells.Add(effectCell);
        }
        for (int i = 0; i < cells.Count; i++)
            cells[i].StartEffect();
        yield return new WaitForSeconds(animationDelay / 6f);

        if (IsScoring)
            intruder.AddSummoningMonster(value-1, currentScore);
        // Flips the cell edge-on, swaps its value while it is invisible, then flips it back; each
        // half takes 0.2 s.
        if (target.cellData < 7)
        {
            iTween.RotateTo(target.gameObject, new Vector3(0f, 90f, 0f), 0.2f);
            yield return new WaitForSeconds(0.2f);
            target.CellClear(false);

            target.SetCellData(value + 1, false);
            iTween.RotateTo(target.gameObject, new Vector3(0f, 0f, 0f), 0.2f);
            yield return new WaitForSeconds(0.2f);
        }


        cells.Clear();

        // A 7 stays merging: StartCellMerge goes on to its round clear, which ends the merge.
        if (value < 7)
            Merging = false;
    }

    /// <summary>
    /// Score for one merge: cells × (10 + pet attack + bonus attack) × comboCount × bonusScore,
    /// rounded. E.g. 3 cells, attack 5, bonus 0, combo 1, bonus 1 gives 45, and the same merge as
    /// the second of a chain gives 90. BeforeCalculateScore runs first so subscribers can change
    /// bonusScore or bonusBaseAttackPoint.
    /// </summary>
    int GetScoring(int dataCount)
    {
        if (BeforeCalculateScore != null)
            BeforeCalculateScore();

        int value = 0;

        // Without a pet or pet data only the base 10 plus bonus attack is used.
        if (pet && pet.petData != null)
        {
            value = Mathf.RoundToInt((float)dataCount * (10 + (pet.petData.AttackPoint)+bonusBaseAttackPoint) * (float)comboCount * (float)bonusScore);
        }
        else
        {
            value = Mathf.RoundToInt((float)dataCount * (10 + bonusBaseAttackPoint) * (float)comboCount * (float)bonusScore);
        }

        return value;
    }


    /// <summary>
    /// Finds the group of cells with the target's value connected to it, into matchList, and
    /// reports whether it has at least 3. Checked flags are reset first so the search can visit
    /// cells marked by an earlier search. A null or empty target returns false and leaves matchList
    /// as it was.
    /// </summary>
    public bool CheckCanMergeData(CellBehaviour target)
    {
        ClearCellChecks();
        if (target == null || target.cellData == 0) return false;

        matchList.Clear();

        target.FindMatchedConnections((int)target.cellData, matchList, target);
        
        if (matchList.Count >= 3)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Resolves one merge on matchList, which CheckCanMergeData must have filled for this target.
    /// Values below 7 score, animate and raise the target by one. A 7 scores its merge, then clears
    /// the ring of cells around it for double score.
    /// </summary>
    public IEnumerator StartCellMerge(CellBehaviour target)
    {

        if (OnMerge != null) OnMerge(target);
        // The combo label appears only from the second merge of a chain, showing the count before
        // it is raised.
        if (target.cellData < 7)
        {
            if (comboCount > 0)
                Singleton<GameUI>.Instance.ShowComboText(comboCount);
            comboCount++;

            comboNumbers.Add((int)target.cellData);
            // Only non-empty cells are scored, so empty entries in matchList add nothing.
            int actualDataCnt = 0;
            for (int i = 0; i < matchList.Count; i++)
            {
                if (matchList[i].cellData > 0)
                {
                    actualDataCnt++;
                }
            }
            // Set before starting the animation so the wait loop below cannot pass before the
            // animation begins.
            Merging = true;
            int addScore = GetScoring(actualDataCnt);
            // Kept for special combos that multiply the last merge's score.
            LastAddedScore = addScore;
            Score += addScore;

            StartCoroutine(StartCellMergeAnimation(matchList, target, addScore));
            while (Merging)
                yield return new WaitForEndOfFrame();
            
            Singleton<GameUI>.Instance.ShowDamageText(addScore.ToString(), target.transform.position, 0f, 0.2f);
        }
        else
        {
            ClearCellChecks();
            Merging = true;
            int actualDataCnt = 0;
            for (int i = 0; i < matchList.Count; i++)
            {
                if (matchList[i].cellData > 0)
                    actualDataCnt++;
            }

            if (comboCount > 0)
                Singleton<GameUI>.Instance.ShowComboText(comboCount);
            comboCount++;

            int addScore = GetScoring(actualDataCnt);
            Score += addScore;
            LastAddedScore = addScore;

            // Waited for directly; the animation leaves Merging true for a 7, so the round clear
            // below runs without a gap.
            yield return StartCoroutine(StartCellMergeAnimation(matchList, target, addScore, false));
            if(addScore > 0)
                Singleton<GameUI>.Instance.ShowDamageText(addScore.ToString(), target.transform.position, 0f, 0.2f);

            ClearCellChecks();
            
            matchList.Clear();
            // Refills matchList with the cells one step around the target for the round clear.
            target.FindCellsByDepth(1, Color.white, matchList);
            comboNumbers.Add((int)target.cellData);
            actualDataCnt = 0;
            for (int i = 0; i < matchList.Count; i++)
            {
                if (matchList[i].cellData > 0)
                {
                    actualDataCnt++;
                }
            }

            // Round clear scores double: if 4 of the surrounding cells hold values at combo 1 with
            // attack 5, that is 4 × 15 × 2 = 120.
            int clearScore = GetScoring(actualDataCnt) * 2;
            Score += clearScore;
            LastAddedScore = clearScore;

            // Summoning gets the merge and clear scores together; Merging is cleared by
            // StartClearingRoundCells when it ends.
            StartCoroutine(StartClearingRoundCells(matchList, target, clearScore+addScore));
            
            SocialServiceManager.ReportAchievement(Achievements.DRAGONS_BREATH);
            ClearEffect clearEffect = clearEffectPool.GetObject();
            clearEffect.transform.position = target.transform.position;
            clearEffect.StartEffect();
            
            while (Merging)
                yield return new WaitForEndOfFrame();
            
            
            Singleton<GameUI>.Instance.ShowDamageText(clearScore.ToString(), target.transform.position, 0f, 0.2f);


        }
    }

    /// <summary>
    /// Scans the whole scene for cells, not only the Cells children, and clears their search marks.
    /// </summary>
    void ClearCellChecks()
    {
        CellBehaviour[] allCells = FindObjectsOfType<CellBehaviour>();
        foreach (CellBehaviour cell in allCells)
        {
            cell.Checked = false;
        }
    }

    /// <summary>
    /// Undo snapshot: board values, the current next cells, score and gold. Called just before a
    /// move or item changes them.
    /// </summary>
    void SaveBackup()
    {
        for (int i = 0; i < prevData.prevCellDatas.Length; i++)
        {

            prevData.prevCellDatas[i] = (int)Cells.transform.GetChild(i).GetComponent<CellBehaviour>().cellData;

        }
        prevData.prevNextCells = Singleton<NextCellManager>.Instance.GetCurrentData();
        
        prevData.prevScore = Score;
        
        prevData.prevEarnGold = EarnCoin;
    }

    /// <summary>
    /// Public entry for placing the next cell; the snapshot must come before the coroutine changes
    /// the board.
    /// </summary>
    public void ApplyCellData()
    {
        SaveBackup();
        StartCoroutine(ApplyCellDataCoroutine());
    }

    /// <summary>
    /// Callback given to the intruder attacks; releases the turn coroutine waiting on
    /// waitAttacking.
    /// </summary>
    public void OnMonsterAttackEnd()
    {
        waitAttacking = false;
    }

    bool waitAttacking = false;
    bool IsSpecialComboPlaying = false;
    /// <summary>
    /// One full turn. It places cells, resolves every chain of merges, checks special combos, and
    /// lets the player attack, then the intruder. It then handles a full board, hard mode mana,
    /// game over, the next cells and mana, and finally saves. customCellValue &gt; 0 means a cell
    /// was upgraded in place; nextCellGenerating false skips new next cells and mana for that case.
    /// </summary>
    IEnumerator ApplyCellDataCoroutine(int customCellValue = 0,bool nextCellGenerating = true)
    {
        gameState = GameState.CellMoving;
        comboCount = 0;
        comboNumbers.Clear();
        int sumCount = 0;

        if (BeforeApplyCell != null) BeforeApplyCell();

        // Each merge raises SelectedCell, which may now match its new neighbours, so the loop
        // repeats until no group of 3 is left.
        if (customCellValue > 0)
        {
            SelectedCell.SetCellData(customCellValue, false);
            Merging = true;
            
            while (CheckCanMergeData(SelectedCell))
            {
                if (sumCount > 0)
                    yield return new WaitForSeconds(cellBreakDelay);
                StartCoroutine(StartCellMerge(SelectedCell));
                // Pitch rises 0.3 per step of the chain: 1, 1.3, 1.6 for a three-merge chain.
                Singleton<AudioManager>.Instance.PlaySFXWithPitch(SFXType.ACTION_CELL_CLEARED, 1f, ((1f + sumCount*0.3f)));
                while (Merging)
                    yield return new WaitForEndOfFrame();
                sumCount++;
            }
        }
        else if (nextCell.connectedNextCell == null)
        {
            SelectedCell.SetCellData(nextCell.cellData, false);
            Singleton<NextCellManager>.Instance.ClearCurrent();
            
            Merging = true;
            while (CheckCanMergeData(SelectedCell))
            {
                if (sumCount > 0)
                    yield return new WaitForSeconds(cellBreakDelay);
                StartCoroutine(StartCellMerge(SelectedCell));
                Singleton<AudioManager>.Instance.PlaySFXWithPitch(SFXType.ACTION_CELL_CLEARED, 1f, ((1 + sumCount * 0.3f)));
                while (Merging)
                    yield return new WaitForEndOfFrame();
                sumCount++;
            }
        }
        else
        {

            // Pair placement: con is the neighbour of the selected cell in the pair's direction,
            // and the two halves are written before any merge.
            CellBehaviour sel = SelectedCell;
            CellBehaviour con = SelectedCell.GetConnectedCell(nextCell.direction);

            sel.SetCellData(nextCell.cellData, false);
            con.SetCellData(nextCell.connectedNextCell.cellData, false);

            Singleton<NextCellManager>.Instance.ClearCurrent();

            // The lower half is resolved first, and only while it stays lower. Once it has grown
            // to the other half's value, merging continues from the higher half, so both equal
            // cells can fall into one group. E.g. 2 beside 3: the 2 merges to 3, then the merge
            // starts from the original 3.
            if (sel.cellData < con.cellData)
            {
                
                while (CheckCanMergeData(sel) && sel.cellData < con.cellData)
                {
                    if (sumCount > 0)
                        yield return new WaitForSeconds(cellBreakDelay);
                    Merging = true;

                    StartCoroutine(StartCellMerge(sel));
                    Singleton<AudioManager>.Instance.PlaySFXWithPitch(SFXType.ACTION_CELL_CLEARED,1f, ((1 + sumCount * 0.3f)));
                    while (Merging)
                        yield return new WaitForEndOfFrame();
                    sumCount++;
                }
                while (CheckCanMergeData(con))
                {
                    if (sumCount > 0)
                        yield return new WaitForSeconds(cellBreakDelay);
                    Merging = true;
                    
                    StartCoroutine(StartCellMerge(con));
                    Singleton<AudioManager>.Instance.PlaySFXWithPitch(SFXType.ACTION_CELL_CLEARED, 1f, ((1 + sumCount * 0.3f)));
                    while (Merging)
                        yield return new WaitForEndOfFrame();
                    sumCount++;
                }
            }
            else
            {
                sumCount = 0;
                while (CheckCanMergeData(con) && sel.cellData > con.cellData)
                {
                    if (sumCount > 0)
                        yield return new WaitForSeconds(cellBreakDelay);
                    Merging = true;

                    StartCoroutine(StartCellMerge(con));
                    Singleton<AudioManager>.Instance.PlaySFXWithPitch(SFXType.ACTION_CELL_CLEARED, 1f, ((1 + sumCount * 0.3f)));
                    while (Merging)
                        yield return new WaitForEndOfFrame();
                    sumCount++;
                }
                while (CheckCanMergeData(sel))
                {
                    if (sumCount > 0)
                        yield return new WaitForSeconds(cellBreakDelay);
                    Merging = true;

                    StartCoroutine(StartCellMerge(sel));
                    Singleton<AudioManager>.Instance.PlaySFXWithPitch(SFXType.ACTION_CELL_CLEARED, 1f, ((1 + sumCount * 0.3f)));
                    while (Merging)
                        yield return new WaitForEndOfFrame();
                    sumCount++;
                }
            }
        }
        //Check Special Combo & Play special combo Effect
        bool IsSpecialCombo = Singleton<GameUI>.Instance.specialComboPanel.CheckSpecialCombo(comboNumbers.ToArray());
            float timeDelta = 0f;
        if (IsSpecialCombo)
        {
            IsSpecialComboPlaying = true;
            Singleton<GameUI>.Instance.specialComboPanel.PlayEffect(comboNumbers.ToArray(), OnSpecialComboEffectEnd);
        }
        // Waits for OnSpecialComboEffectEnd, but never more than 10 s of frame time.
        while(IsSpecialComboPlaying && timeDelta < 10f)//timeout after 10 sec
        {
            timeDelta+= Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        IsSpecialComboPlaying = false;
        comboManager.ShowTextByComboCount(comboCount, 1f);
        // The player's attack runs only if at least one merge happened this turn.
        if (comboCount > 0)
        {
            waitAttacking = true;
            intruder.StartAttack(OnMonsterAttackEnd);
            while (waitAttacking)
                yield return new WaitForEndOfFrame();
        }

        // ProceedTurn decides whether the intruder attacks now; a boss adds its current level to
        // its attack point.
        if(intruder.ProceedTurn())
        {
            waitAttacking = true;
            int damage = 0;
            if (intruder.CurrentIntruder.petData.IsBoss)
            {
                damage = intruder.CurrentIntruder.petData.AttackPoint + (int)intruder.CurrentLevel;
            }
            else
            {
                damage = intruder.CurrentIntruder.petData.AttackPoint;
            }
            intruder.StartIntruderAttack(damage, OnMonsterAttackEnd);

            while (waitAttacking)
                yield return new WaitForEndOfFrame();
            if (intruder.CurrentIntruder.petData.IsBoss)
            {
                player.TakeDamage(damage);
            }
            else
            {
                player.TakeDamage(damage);
            }
        }
        
        // The board counts as full when no cell is both empty and free of a stone cell, the same
        // rule as GetEmptyCellCount.
        bool nomorespace = true;
        for (int i = 0; i < Cells.transform.childCount; i++)
        {
            CellBehaviour cell = Cells.transform.GetChild(i).GetComponent<CellBehaviour>();
            if (cell.cellData == 0 && !cell.HasSpecialCell(BossSkillType.StoneCell))
            {
                nomorespace = false;
                break;
            }
        }
        if (nomorespace)
        {
            Singleton<GameUI>.Instance.NoMoreSpaceText.SetActive(true);
            iTween.PunchScale(Singleton<GameUI>.Instance.NoMoreSpaceText.transform.GetChild(0).gameObject, Vector3.one*1.1f, 1.3f);
            yield return new WaitForSeconds(1.5f);
            // A full board costs half the starting HP, rounded down by integer division: 100
            // becomes 50.
            player.TakeDamage(player.InitHP / 2);
            pet.NoMoreSpaceDamageParticle.Play();
            Camera.main.GetComponent<GameCamera>().Shake(0.2f, 1f);
            Singleton<AudioManager>.Instance.PlaySFX(SFXType.ACTION_ATTACK_1, 1f);
            Singleton<GameUI>.Instance.ShowDamageText((player.InitHP / 2).ToString(), pet.transform.position, 0f, 0.2f);
            Singleton<GameUI>.Instance.NoMoreSpaceText.SetActive(false);

            // If the player survives, the continue animation clears the ring around cell 9 to free
            // space.
            if(player.CurrentHP > 0){
                StartCoroutine(OnContinueAnimation());
            }
            yield return new WaitForSeconds(1.5f);
        }
        
        // Hard mode refunds mana after a turn with merges: 3 + 3 per merge, so 2 merges give +9;
        // the rare bonus doubles the sum, e.g. (20 + 9) × 2 = 58.
        if (Singleton<GameParameter>.Instance.HardModeStarted && comboCount>0)
        {
            if(Random.Range(0f, 100f) <= EffectiveManaRecoverChance)
            {
                Singleton<GameUI>.Instance.ShowSuperEffectText();
                Singleton<ManaSystem>.Instance.SetMana((Singleton<ManaSystem>.Instance.Mana + 3 + (comboCount * 3))*2);
            }else
                Singleton<ManaSystem>.Instance.SetMana(Singleton<ManaSystem>.Instance.Mana + 3 + (comboCount * 3));
            
        }
        if (AfterComboEffect != null)
            AfterComboEffect(comboCount);

        // Flags game over before the next-cell step so the SaveGame calls below skip writing.
        if (player.CurrentHP == 0 || (Singleton<GameParameter>.Instance.HardModeStarted && Singleton<ManaSystem>.Instance.Mana == 0f))
        {
            gameState = GameState.GameOver;
            IsGameOver = true;
        }

        CheckSkillGuide();
        if (OnTurnEnd != null)
            OnTurnEnd();

        // Reserved next cells come from an undo; if the reserved value is a pair and
        // NextCellManager reports every cell isolated, a random pair is rolled instead.
        if (nextCellGenerating)
        {
            if (BeforeSummoning != null) BeforeSummoning();

            if (prevData.reserved)
            {
                if (prevData.reservedCellData[1] > 0 && Singleton<NextCellManager>.Instance.CheckAllCellIsIsolate())
                    Singleton<NextCellManager>.Instance.RandomGenerate(0, -1);
                else
                    Singleton<NextCellManager>.Instance.GenerateNextCell(prevData.reservedCellData);
                prevData.reserved = false;
            }
            else
            {
                Singleton<NextCellManager>.Instance.RandomGenerate(0, -1);
                // Random item cells appear only in normal mode.
                if (!Singleton<GameParameter>.Instance.HardModeStarted)
                {
                    bool createdDia = Singleton<RandomItemCellCreator>.Instance.ItemCreate();
                    if (createdDia && OnDiamondCreated != null)
                        OnDiamondCreated();
                }
                
            }

            // Hard mode drains mana each turn instead of generating it, which leads to game over
            // once it reaches 0.
            if (Singleton<GameParameter>.Instance.HardModeStarted)
            {
                if (intruder.CurrentIntruderData.IsBoss)
                    Singleton<ManaSystem>.Instance.UseMana(HardModeManaUsingAmount+2, true);
                else
                    Singleton<ManaSystem>.Instance.UseMana(HardModeManaUsingAmount, true);
            }
            else
                Singleton<ManaSystem>.Instance.GenerateMana();

            if (OnGenerateMana != null) OnGenerateMana();

            // Gives other systems up to 3 s to return the state to Playing before forcing it.
            float max_wait_time = 3f;
            float delta = 0;
            while (gameState != GameState.Playing)
            {
                delta += Time.deltaTime;
                yield return new WaitForEndOfFrame();
                if (delta > max_wait_time)
                    gameState = GameState.Playing;
            }
        }

        Singleton<GameUI>.Instance.SkillButtons[3].SetInteractable(true);
        // On failure, shows the continue panel if no continue has been used, or goes straight to
        // the results. The save is then dropped so a finished run cannot be resumed.
        if (CheckGameFail())
        {
            gameState = GameState.GameOver;
            IsGameOver = true;
            Singleton<AudioManager>.Instance.PauseBGM();
            Singleton<AudioManager>.Instance.PlaySFX(SFXType.PLAYER_DEAD, 1f);
            yield return new WaitForSeconds(2f);
            if (BeforeGameOver != null) BeforeGameOver();
            if(continueCount==0)
                Singleton<GameUI>.Instance.continuePanel.Show();
            else
                OnGameOver();
            Singleton<GameParameter>.Instance.IsGameSaved = false;
        }
        // Any transient state left from this turn returns to Playing; GameOver stays.
        if (gameState == GameState.AnimationPlaying || gameState == GameState.CellMoving || gameState == GameState.ItemUsing)
            gameState = GameState.Playing;
        UpdateAttackPointText();
        SaveGame();
        if (OnTurnStart != null) OnTurnStart();
    }

    /// <summary>
    /// Score of the latest merge or round clear, used by multiplying special combos.
    /// </summary>
    ObscuredInt LastAddedScore = 0;
    /// <summary>
    /// Completion callback of the special combo effect: adds either a fixed amount, or the last
    /// score times the amount, e.g. 90 × 2 = 180. Clearing the flag ends the wait in the turn
    /// coroutine.
    /// </summary>
    private void OnSpecialComboEffectEnd(SpecialCombo combo)
    {
        if (combo.addType == ScoreAdditionalType.STATIC_ADD)
            Score += combo.addAmount;
        else
            Score += LastAddedScore * combo.addAmount;
        IsSpecialComboPlaying = false;
    }

    /// <summary>
    /// Writes the full run state so LoadSavedGameData can rebuild it; does nothing once the game is
    /// over. The board is read as exactly 19 Cells children, in child order.
    /// </summary>
    public void SaveGame()
    {
        if (gameState == GameState.GameOver || IsGameOver)
            return;
        PlayData playData = new PlayData();
        playData.SavedScore = Score;
        playData.CellData = new ObscuredInt[19];
        playData.StoneCellData = new ObscuredInt[19];
        playData.IceCellData = 0;
        for (int i = 0; i < playData.CellData.Length; i++)
        {
            CellBehaviour cell = Cells.transform.GetChild(i).GetComponent<CellBehaviour>();
            playData.CellData[i] = cell.cellData;
            BaseSpecialCell sCell = cell.GetSpecialCell();
            if (sCell != null)
            {

                // Stone cells store their remaining turns; any other special cell is stored as ice
                // in bit i of the mask.
                if (sCell.Type == BossSkillType.StoneCell)
                    playData.StoneCellData[i] = sCell.TurnDuration;
                else
                    playData.IceCellData |= 1 << i;
            }
            else
                playData.StoneCellData[i] = 0;
        }
        playData.SavedMana = Singleton<ManaSystem>.Instance.Mana;
        playData.NextCellData = new ObscuredInt[2];
        playData.NextCellData[0] = Singleton<NextCellManager>.Instance.NextCells[0].cellData;
        // A single next cell stores 0 as its second value.
        playData.NextCellData[1] = Singleton<NextCellManager>.Instance.NextCells[1] == null ? 0 : (int)Singleton<NextCellManager>.Instance.NextCells[1].cellData;
        playData.SavedItemPotionCost = ItemManaPotionCost;
        playData.SavedItemUpgraderCost = ItemUpgraderCost;
        playData.EarnedCoin = EarnedCoin;
        playData.CurrentIntruderSkillCoolTime = bossSkillManager.skillCoolTimeCount;
        playData.CurrentIntruderPetID = intruder.CurrentIntruderData.petID;
        playData.NextIntruderID = intruder.NextIntruderData.petID;
        playData.CurrentIntruderHP = intruder.CurrentHP;
        playData.CurrentIntruderLevel = intruder.CurrentLevel;

        playData.ManaReduceAmount = bossSkillManager.ReducedManaAmount;
        playData.SilencedSkillData = bossSkillManager.SilencedData;
        playData.SilenceDuration = bossSkillManager.SilenceDuration;


        // Stored as a flag only, so a resumed game can use at most one continue.
        if (continueCount > 0)
            playData.AdWatched = true;
        else
            playData.AdWatched = false;

        playData.PlayerInitHP = player.InitHP;
        playData.PlayerCurrentHP = player.CurrentHP;
        playData.AttackGageAmount = intruder.AttackGage.Count;

        playData.AttackBlock = Singleton<WeaponGuardManager>.Instance.GetSavingData();
        playData.ShieldCreated = Singleton<WeaponGuardManager>.Instance.ShieldCreated;

        Singleton<GameParameter>.Instance.SaveCurrentGame(playData);
    }

    /// <summary>
    /// Same end condition as the turn check; when it holds, the pet's death animation is started
    /// before returning true.
    /// </summary>
    bool CheckGameFail()
    {
        bool returnValue = true;
        if (player.CurrentHP == 0 || (Singleton<GameParameter>.Instance.HardModeStarted && Singleton<ManaSystem>.Instance.Mana == 0f))
        {
            pet.animator.Play("Dead");
            returnValue = true;//for Gameover animation
        }
        else
            returnValue = false;
        return returnValue;
    }

    /// <summary>
    /// Counts cells that can take a placed cell: value 0 and no stone on them.
    /// </summary>
    public int GetEmptyCellCount()
    {
        int count = 0;
        for (int i = 0; i < Cells.transform.childCount; i++)
        {
            CellBehaviour cell = Cells.transform.GetChild(i).GetComponent<CellBehaviour>();
            if (cell.cellData == 0 && !cell.HasSpecialCell(BossSkillType.StoneCell))
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Pays out the run: hard mode gives 30% of the score, normal mode score × CoinMakeRate ×
    /// vending bonus, e.g. 1000 × 0.05 × 1 = 50, plus all gold earned during the run. Then it ends
    /// the game, shows the results and saves.
    /// </summary>
    public void OnGameOver()
    {

        if (Singleton<GameParameter>.Instance.HardModeStarted)
            CoinAmount = Mathf.RoundToInt(Score * 0.3f);
        else
            CoinAmount = Mathf.RoundToInt(Score* CoinMakeRate * Singleton<UpgradeDataManager>.Instance.VendingMachineBonus);
        // Written to player data directly, so no coin animation runs; the SaveValues call at the
        // end persists it.
        Singleton<GameParameter>.Instance.playerData.Coin = Singleton<GameParameter>.Instance.playerData.Coin + CoinAmount + EarnCoin;
        
        gameState = GameState.GameOver;
        IsGameOver = true;
        
        Singleton<AudioManager>.Instance.BGMAudio.Stop();
        Singleton<AudioManager>.Instance.PlaySFX(SFXType.UI_GAME_RESULT, 1f);

        Singleton<GameUI>.Instance.gameOverPanel.Show();

        // Leaderboard reports are skipped when the cheating flag is set.
        if (!Singleton<GameParameter>.Instance.cheating)
        {
            if (!Singleton<GameParameter>.Instance.HardModeStarted)
            {
                SocialServiceManager.ReportScore(LeaderBoardType.NORMAL, Score);
            }
            else
            {
                SocialServiceManager.ReportScore(LeaderBoardType.HARD, Score);
            }
        }

        Singleton<GameParameter>.Instance.SaveValues();
    }

    void OnReportScore(bool isSuccess)
    {
    }

    /// <summary>
    /// True when the selected cell is empty and, for a pair, the neighbour in the pair's direction
    /// is empty too.
    /// </summary>
    public bool CheckNextCellMovable()
    {
        bool returnvalue = false;
        if (SelectedCell != null && SelectedCell.CheckPositionIsEmpty())
        {
            if (nextCell.connectedNextCell != null)
            {
                returnvalue = SelectedCell.CheckConnectedCellIsEmpty(nextCell.direction);
            }
            else
                returnvalue = true;
        }
        return returnvalue;
    }

    /// <summary>
    /// Arms the fireball: checks mode, lock, state and mana, then waits for a tap on a cell in
    /// Update, which spends the mana. CancelDestroyer disarms without cost.
    /// </summary>
    public void UseItemDestoyer()
    {
        if (Singleton<GameParameter>.Instance.HardModeStarted) return;
        if (Singleton<GameUI>.Instance.SkillButtons[1].IsLock) {
            return;
        }
        if (gameState != GameState.Playing) return;
        if (!Singleton<ManaSystem>.Instance.IsManaEnough(ItemDestroyerCost))
        {
            Singleton<GameUI>.Instance.ShowDialog(Singleton<TextDataManager>.Instance.GetText("UI_TEXT_NOT_ENOUGH_MANA"),1.5f);
            // Not enough mana highlights the mana potion button to suggest refilling.
            Singleton<GameUI>.Instance.SkillButtons[0].SetFocus(5);
            return;
        }
        if (OnReadyFireBall != null) OnReadyFireBall();
        gameState = GameState.ItemUsing;
        currentItem = ItemType.ItemDestroyer;
        Singleton<GameUI>.Instance.InformationText.text = Singleton<TextDataManager>.Instance.GetText("TEXT_FIREBALL_READY");
        Singleton<GameUI>.Instance.InformationPanel.SetActive(true);
        Singleton<GameUI>.Instance.HideSkillBar();
        fireBallManager.FireBallReady();

        if (Singleton<GameUI>.Instance.SkillButtons[1].GetIsFocused())
            UnsetFocusing();
    }

    public void CancelDestroyer()
    {
        gameState = GameState.Playing;
        currentItem = ItemType.None;
        Singleton<GameUI>.Instance.InformationPanel.SetActive(false);
        Singleton<GameUI>.Instance.ShowSkillBar();
        fireBallManager.Cancel();
    }

    /// <summary>
    /// Restores the board, next cells, score and gold from the last snapshot at once, then spends
    /// mana.
    /// </summary>
    public void UseItemUndo()
    {
        if (Singleton<GameParameter>.Instance.HardModeStarted) return;
        if (Singleton<GameUI>.Instance.SkillButtons[3].IsLock) {
            return;
        }
        if (gameState != GameState.Playing) return;
        if (!Singleton<ManaSystem>.Instance.IsManaEnough(ItemUndoCost))
        {
            Singleton<GameUI>.Instance.ShowDialog(Singleton<TextDataManager>.Instance.GetText("UI_TEXT_NOT_ENOUGH_MANA"), 1.5f);
            Singleton<GameUI>.Instance.SkillButtons[0].SetFocus(5);
            return;
        }

        ItemUndoEffect.Play();
        Singleton<AudioManager>.Instance.PlaySFX(SFXType.ITEM_UNDO, 1f);
        gameState = GameState.ItemUsing;
        currentItem = ItemType.ItemDestroyer;
        // The next cells shown before the undo are kept and replayed after the next placement; a
        // second undo before that keeps the first reservation.
        if (!prevData.reserved)
        {
            prevData.reservedCellData = Singleton<NextCellManager>.Instance.GetCurrentData();
            prevData.reserved = true;
        }
        for (int i = 0; i < prevData.prevCellDatas.Length; i++)
        {
            Cells.transform.GetChild(i).GetComponent<CellBehaviour>().SetCellData(prevData.prevCellDatas[i], true);
        }
        Singleton<NextCellManager>.Instance.ClearCurrent();
        Singleton<NextCellManager>.Instance.GenerateNextCell(prevData.prevNextCells);
        Singleton<NextCellManager>.Instance.SetCurrentData(prevData.prevNextCells);

        // Clears the high-score latch when the restored score is below the stored normal-mode
        // best, so beating it again is detected.
        if (prevData.prevScore < Singleton<GameParameter>.Instance.playerData.HighScore)
        {
            HighScoreRecorded = false;
        }
        Score = prevData.prevScore;
        EarnCoin = prevData.prevEarnGold;
        gameState = GameState.Playing;
        currentItem = ItemType.None;
        Singleton<ManaSystem>.Instance.UseMana(ItemUndoCost);
        if (OnUseSkill != null)
            OnUseSkill();
        // One undo per snapshot: the button stays disabled until the next move or item.
        Singleton<GameUI>.Instance.SkillButtons[3].SetInteractable(false);
        SaveGame();
        if (Singleton<GameUI>.Instance.SkillButtons[3].GetIsFocused())
            UnsetFocusing();
        Singleton<AnalyticsManager>.Instance.ReportAppEvent("UseSkill_TimeWarp");
    }

    /// <summary>
    /// Arms the upgrader after checking diamonds; the tap in Update picks the cell and pays.
    /// </summary>
    public void UseItemUpgrader()
    {
        if (Singleton<GameParameter>.Instance.HardModeStarted) return;
        if (Singleton<GameUI>.Instance.SkillButtons[4].IsLock) {
            return;
        }
        if (gameState != GameState.Playing) return;
        if (!IsAssetEnough(AssetType.Diamond, ItemUpgraderCost))
        {
            Singleton<GameUI>.Instance.ShowDialog(Singleton<TextDataManager>.Instance.GetText("UI_TEXT_NOT_ENOUGH_DIAMOND"), 1.5f);
            return;
        }
        gameState = GameState.ItemUsing;
        currentItem = ItemType.ItemUpgrader;
        Singleton<GameUI>.Instance.InformationText.text = Singleton<TextDataManager>.Instance.GetText("TEXT_SELECT_UPGRADE");
        Singleton<GameUI>.Instance.InformationPanel.SetActive(true);
        Singleton<GameUI>.Instance.HideSkillBar();
        if (OnReadyUpgrader != null) OnReadyUpgrader();
        if (Singleton<GameUI>.Instance.SkillButtons[4].GetIsFocused())
            UnsetFocusing();
        Singleton<AnalyticsManager>.Instance.ReportAppEvent("UseSkill_WildGrowth");
    }

    /// <summary>
    /// Rerolls the next cells for mana. The old pair becomes the undo target for next cells, and
    /// any reservation from an earlier undo is dropped.
    /// </summary>
    public void UseItemChangeCurrent() 
    {
        if (Singleton<GameParameter>.Instance.HardModeStarted) return;
        if (Singleton<GameUI>.Instance.SkillButtons[2].IsLock) {
            return;
        }
        if (gameState != GameState.Playing) return;
        if (!Singleton<ManaSystem>.Instance.IsManaEnough(ItemChangeCurrentCost))
        {
            Singleton<GameUI>.Instance.ShowDialog(Singleton<TextDataManager>.Instance.GetText("UI_TEXT_NOT_ENOUGH_MANA"), 1.5f);
            Singleton<GameUI>.Instance.SkillButtons[0].SetFocus(5);
            return;
        }
        gameState = GameState.ItemUsing;// Item used.. must save current cell...
        prevData.prevNextCells = Singleton<NextCellManager>.Instance.GetCurrentData();
        prevData.reserved = false;
        StartCoroutine(StartChangeCurrent());
        if (OnUseSkill != null)
            OnUseSkill();
        Singleton<AudioManager>.Instance.PlaySFX(SFXType.ITEM_CHANGER, 1f);

        if (Singleton<GameUI>.Instance.SkillButtons[2].GetIsFocused())
            UnsetFocusing();
        Singleton<AnalyticsManager>.Instance.ReportAppEvent("UseSkill_Change");
    }

    /// <summary>
    /// Spins and shrinks the current next cells for 1 s, then rolls new ones that exclude their
    /// values. 0 is passed when there is no second cell. Mana is spent only after the new cells
    /// exist.
    /// </summary>
    IEnumerator StartChangeCurrent()
    {
        ChangerEffect.transform.position = (Singleton<NextCellManager>.Instance.transform.position);
        ChangerEffect.Play();
        int except2 = 0;

        int except1 = Singleton<NextCellManager>.Instance.NextCells[0].cellData;
        iTween.RotateAdd(Singleton<NextCellManager>.Instance.NextCells[0].gameObject, new Vector3(0f, 0f, 360f), 1);
        iTween.ScaleTo(Singleton<NextCellManager>.Instance.NextCells[0].gameObject, new Vector3(0.5f,0.5f,0.5f), 0.6f);
        if (Singleton<NextCellManager>.Instance.NextCells[1] != null)
        {
            except2 = Singleton<NextCellManager>.Instance.NextCells[1].cellData;
            iTween.RotateAdd(Singleton<NextCellManager>.Instance.NextCells[1].gameObject, new Vector3(0f, 0f, 360f), 1);
            iTween.ScaleTo(Singleton<NextCellManager>.Instance.NextCells[1].gameObject, new Vector3(0.5f, 0.5f, 0.5f), 0.6f);
        }
        yield return new WaitForSeconds(1f);
        iTween.Stop(Singleton<NextCellManager>.Instance.NextCells[0].gameObject);
        if (Singleton<NextCellManager>.Instance.NextCells[1] != null)
            iTween.Stop(Singleton<NextCellManager>.Instance.NextCells[1].gameObject);
        yield return new WaitForEndOfFrame();
        Singleton<NextCellManager>.Instance.ClearCurrent();

        Singleton<NextCellManager>.Instance.RandomGenerate(except1, except2);
        Singleton<ManaSystem>.Instance.UseMana(ItemChangeCurrentCost);
        SaveGame();
        Singleton<GameUI>.Instance.SkillButtons[3].SetInteractable(true);
        yield return new WaitForSeconds(0.5f);
        gameState = GameState.Playing;
    }

    /// <summary>
    /// Checks the balance and shows a message when it is short; any type other than Coin is treated
    /// as diamonds.
    /// </summary>
    public bool IsAssetEnough(AssetType type, int cost)
    {
        if (type == AssetType.Coin)
        {
            if (Singleton<GameParameter>.Instance.playerData.Coin - cost < 0)
            {
                Singleton<GameUI>.Instance.ShowDialog("Not Enough Coin!", 3f);
                return false;
            }
        }
        else
        {
            if (Singleton<GameParameter>.Instance.playerData.Diamond - cost < 0)
            {
                Singleton<GameUI>.Instance.ShowDialog("Not Enough Diamond!", 3f);
                return false;
            }
        }
        return true;
    }


    /// <summary>
    /// Subtracts from saved data, then assigns the result back through the property so the label
    /// animation and asset save run.
    /// </summary>
    public void UseAsset(AssetType type, int amount)
    {
        if (type == AssetType.Coin)
        {
            Singleton<GameParameter>.Instance.playerData.Coin = Singleton<GameParameter>.Instance.playerData.Coin - amount;
            Coin = Singleton<GameParameter>.Instance.playerData.Coin;
            Singleton<AudioManager>.Instance.PlaySFX(SFXType.USE_COIN, 1f);
        }
        else
        {
            Singleton<GameParameter>.Instance.playerData.Diamond = Singleton<GameParameter>.Instance.playerData.Diamond - amount;
            Diamond = Singleton<GameParameter>.Instance.playerData.Diamond;
            Singleton<AudioManager>.Instance.PlaySFX(SFXType.USE_DIAMOND, 1f);
        }
        Singleton<GameParameter>.Instance.SaveAssetData();
    }

    /// <summary>
    /// Buys mana with coins; does nothing when mana is already full. Cost doubles after each use
    /// while below 3200: 100, 200, 400, 800, 1600, 3200, then stays at 3200.
    /// </summary>
    public void UseManaPotion()
    {
        if (Singleton<GameParameter>.Instance.HardModeStarted) return;
        if (Singleton<GameUI>.Instance.SkillButtons[0].IsLock) {
            return;
        }
        if (gameState != GameState.Playing) return;

        if (!IsAssetEnough(AssetType.Coin, ItemManaPotionCost)) return;
        if (Singleton<ManaSystem>.Instance.Mana == Singleton<ManaSystem>.Instance.InitMaxMana) return;

        Singleton<AudioManager>.Instance.PlaySFX(SFXType.USE_MANA_POTION, 1f);

        // The item state is set and cleared in the same call, since filling mana needs no tap.
        gameState = GameState.ItemUsing;
        currentItem = ItemType.ItemManaPotion;

        Singleton<ManaSystem>.Instance.FillMana(Singleton<UpgradeDataManager>.Instance.ManaPotionGenerationPoint);

        gameState = GameState.Playing;
        currentItem = ItemType.None;

        UseAsset(AssetType.Coin, ItemManaPotionCost);
        if (ItemManaPotionCost < 3200)
            ItemManaPotionCost *= 2;

        if (OnManaPotionUsed != null)
            OnManaPotionUsed();

        SaveGame();
        if (Singleton<GameUI>.Instance.SkillButtons[0].GetIsFocused())
            UnsetFocusing();
        Singleton<AnalyticsManager>.Instance.ReportAppEvent("UseManaPotion");
    }

    /// <summary>
    /// Waits the fireball's travel time from Shoot, then bursts and clears the cell. After 0.5 s
    /// play resumes and AfterCellDestroy fires.
    /// </summary>
    IEnumerator StartCellDestroy(CellBehaviour target, float delayTime = 0f)
    {
        yield return new WaitForSeconds(delayTime);
        EffectCell cell = effectCellPool.GetObject();
        cell.Setting(target.gameObject.transform.position, target.character.CurrentCharacter.GetComponent<CharacterProperty>().characterColor);
        cell.StartEffect();

        target.gameObject.GetComponent<CellBehaviour>().CellClear(true);
        yield return new WaitForSeconds(0.5f);
        gameState = GameState.Playing;
        currentItem = ItemType.None;
        Singleton<GameUI>.Instance.ShowSkillBar();
        if (AfterCellDestroy != null)
            AfterCellDestroy();
    }

    /// <summary>
    /// Raises the tapped cell by one with a flip, makes it the selected cell, then runs a turn from
    /// its new value without new next cells, so the upgrade can start a merge chain.
    /// </summary>
    IEnumerator StartCellUpgrade(CellBehaviour target)
    {
        int value = target.cellData;
        UpgraderEffect.transform.position = target.transform.position;
        UpgraderEffect.Play();

        SelectedCell = target;
        yield return new WaitForSeconds(0.6f);

        Singleton<AudioManager>.Instance.PlaySFX(SFXType.ON_UPGRADE, 1f);

        iTween.RotateTo(target.gameObject, new Vector3(0f, 90f, 0f), 0.3f);
        yield return new WaitForSeconds(0.3f);
        target.CellClear(false);
        target.SetCellData(++value, false);

        iTween.RotateTo(target.gameObject, new Vector3(0f, 0f, 0f), 0.3f);
        yield return new WaitForSeconds(0.3f);
        gameState = GameState.Playing;
        currentItem = ItemType.None;
        Singleton<GameUI>.Instance.ShowSkillBar();
        StartCoroutine(ApplyCellDataCoroutine((int)target.cellData, false));
        yield return new WaitForSeconds(1f);
    }

    /// <summary>
    /// Continues after game over at 80% of starting HP, e.g. 100 becomes 80. A second continue also
    /// opens the lobby confirmation.
    /// </summary>
    public void OnContinueGame()
    {
        continueCount++;
        if (continueCount > 1)
            ToLobby();
        pet.animator.Play("Skill");
        Singleton<AudioManager>.Instance.UnPauseBGM();
        player.CurrentHP = (int)((float)player.InitHP * 0.8f);
        player.UpdateHPBar();
        gameState = GameState.Playing; 
        IsGameOver = false;
        IsShowingAd = false;
        StartCoroutine(OnContinueAnimation());
    }

    /// <summary>
    /// Frees space by clearing the ring around Cells child 9 without scoring or summoning. Hard
    /// mode also resets mana to 90, and the game is saved.
    /// </summary>
    IEnumerator OnContinueAnimation()
    {
        yield return new WaitForSeconds(0.5f);
        ClearCellChecks();
        matchList.Clear();
        CellBehaviour target = Cells.transform.GetChild(9).GetComponent<CellBehaviour>();
        target.FindCellsByDepth(1, Color.white, matchList);
        StartCoroutine(StartClearingRoundCells(matchList, target, 0, false));// Score = 0
        ClearEffect clearEffect = clearEffectPool.GetObject();
        clearEffect.transform.position = target.transform.position;
        clearEffect.StartEffect();
        
        if (Singleton<GameParameter>.Instance.HardModeStarted)
            Singleton<ManaSystem>.Instance.SetMana(90);
        gameState = GameState.Playing;
        SaveGame();
        yield return new WaitForEndOfFrame();
    }

    public void AddScore(int score)
    {
        Score += score;
    }

    public bool IsGameOver = false;
    public bool IsShowingAd = false;
    /// <summary>
    /// Called by Unity when the app pauses and resumes; on resume the pause panel opens.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus)
    {
        if(!pauseStatus)
            OnPause();
    }
    /// <summary>
    /// Shows the pause panel only when no other UI is open, the game is not over and no ad is
    /// showing.
    /// </summary>
    public void OnPause()
    {
        if (Singleton<UIController>.Instance.GetActiveUICount() < 1 && gameState != GameState.GameOver && !IsShowingAd)
            Singleton<GameUI>.Instance.pausePanel.Show();
    }


    /// <summary>
    /// Handshake between the merge coroutines and their callers: set when a merge starts, cleared
    /// when its animation or round clear ends, and polled each frame by the waiting loops.
    /// </summary>
    bool Merging = false;
    
    /// <summary>
    /// Turns left for the current skill button hint, and turns to wait before another hint is
    /// offered.
    /// </summary>
    int SkillButtonFocusingDuration = 0;
    int SkillButtonFocusingDelay = 0;
    /// <summary>
    /// Runs once per turn in normal mode. It counts down the hint delay, then the hint duration,
    /// and ends a hint early once more than 5 blocks are empty. On a crowded board with no hint it
    /// focuses a button: the fireball at 2 or fewer empty blocks, otherwise a random one of buttons
    /// 1 to 4, for 3 to 5 turns.
    /// </summary>
    void CheckSkillGuide()
    {
        if (Singleton<GameParameter>.Instance.HardModeStarted) return;
        if(SkillButtonFocusingDelay > 0)
        {
            SkillButtonFocusingDelay--;
            return;
        }
        if(SkillButtonFocusingDuration >0)
        {
            SkillButtonFocusingDuration--;
            if (Singleton<NextCellManager>.Instance.EmptyBlockCount() > 5)
                SkillButtonFocusingDuration = 0;
            if (SkillButtonFocusingDuration == 0)
            {
                Singleton<GameUI>.Instance.SkillButtonUnsetAll();
                // Integer Random.Range excludes its upper bound, so the delay is 5 to 9 turns.
                SkillButtonFocusingDelay = Random.Range(5, 10);
            }
            return;
        }
        else
        {
            int emptyCnt = Singleton<NextCellManager>.Instance.EmptyBlockCount();
            if (emptyCnt <= 5)
            {
                if (emptyCnt <=2)
                {
                    
                    Singleton<GameUI>.Instance.SkillButtons[1].SetFocus();
                    SkillButtonFocusingDuration = Random.Range(3, 6);
                }
                else
                {
                    int index = Random.Range(1, 5);
                    Singleton<GameUI>.Instance.SkillButtons[index].SetFocus();
                    SkillButtonFocusingDuration = Random.Range(3, 6);
                }
            }
        }
        
    }
    /// <summary>
    /// Ends any hint when the player uses a skill and waits 3 to 5 turns before the next one.
    /// </summary>
    void UnsetFocusing()
    {
        Singleton<GameUI>.Instance.SkillButtonUnsetAll();
        SkillButtonFocusingDuration = 0;
        SkillButtonFocusingDelay = Random.Range(3, 6);
    }
    

    /// <summary>
    /// Handles the tap that completes an armed fireball or upgrader. A ray at the tapped world
    /// point must hit a collider on the "Cell" layer; empty cells are ignored.
    /// </summary>
    void Update() {
        if (gameState == GameState.GameOver) return;

        if (Input.GetMouseButtonDown(0) && gameState == GameState.ItemUsing) {
            
            Vector2 mp = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            Ray2D ray = new Ray2D(mp, Vector2.zero);
            RaycastHit2D hit = Physics2D.Raycast(ray.origin, ray.direction);
            if (currentItem == ItemType.ItemDestroyer)
            {
                if (hit.collider != null && hit.collider.gameObject.layer == LayerMask.NameToLayer("Cell"))
                {
                    if (hit.collider.gameObject.GetComponent<CellBehaviour>().cellData == 0) return;
                    // Snapshot before destroying, so undo can restore the cell.
                    SaveBackup();
                    // Disarmed at once, so a tap while the fireball flies fires no second one.
                    currentItem = ItemType.None;
                    // Shoot returns the fireball's flight time, used to delay the destruction
                    // until it lands.
                    float timer = fireBallManager.Shoot(hit.collider.gameObject.transform.position);
                    StartCoroutine(StartCellDestroy(hit.collider.gameObject.GetComponent<CellBehaviour>(), timer));


                    Singleton<GameUI>.Instance.InformationPanel.gameObject.SetActive(false);

                    Singleton<GameUI>.Instance.SkillButtons[3].SetInteractable(true);

                    Singleton<ManaSystem>.Instance.UseMana(ItemDestroyerCost);
                    if (OnUseSkill != null)
                        OnUseSkill();
                    SaveGame();
                    Singleton<AudioManager>.Instance.PlaySFX(SFXType.ITEM_DESTROYER, 1f);
                    Singleton<AnalyticsManager>.Instance.ReportAppEvent("UseSkill_Fireball");
                }
            }else if (currentItem == ItemType.ItemUpgrader)
            {
                if (hit.collider != null && hit.collider.gameObject.layer == LayerMask.NameToLayer("Cell"))
                {
                    if (hit.collider.gameObject.GetComponent<CellBehaviour>().cellData == 0 || 
                        hit.collider.gameObject.GetComponent<CellBehaviour>().cellData == 7) // max = 7
                        return;
                    // Snapshot before upgrading, so undo can restore the old value.
                    SaveBackup();
                    // Disarmed at once, so a tap during the upgrade upgrades nothing more.
                    currentItem = ItemType.None;
                    StartCoroutine(StartCellUpgrade(hit.collider.gameObject.GetComponent<CellBehaviour>()));
                    Singleton<GameUI>.Instance.InformationPanel.SetActive(false);

                    Singleton<GameUI>.Instance.SkillButtons[3].SetInteractable(true);

                    UseAsset(AssetType.Diamond, ItemUpgraderCost);
                    // Cost grows geometrically after each use: 2, 4, 8 with UpgraderGlowRate 2.
                    ItemUpgraderCost *= UpgraderGlowRate;
                    SaveGame();
                    Singleton<AudioManager>.Instance.PlaySFX(SFXType.ITEM_UPGRADER, 1f);
                }
            }
        }
    }

}
