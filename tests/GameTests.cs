/*
 * End-to-end tests drive a whole game through a Session. Each test enters the Lobby with prepared
 * player data and starts a seeded run. It then writes board cells, the next piece, mana, HP and
 * intruder state directly, and replays drags, taps, presses and waits as text commands. Assertions
 * read the live singletons (PlayManager, ManaSystem, NextCellManager, the intruder) and the text
 * that the "show" command prints for the visible UI. The helpers reach into those singletons, so
 * every call must run while the Session from StartRun or Run is open. A test that spans two runs
 * passes DataPath to a new Session to reopen the saved data.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class GameTests {
    /// <summary>Starts a run from the Lobby's start button, with the partner the Lobby's story gives (or another)
    /// and the rooms built.</summary>
    static Session StartRun(int pet = 19, int built = 1, bool hard = false, string path = null) {
        var s = Lobby.Enter(path == null ? null : new Session(path), p => {
            Lobby.PastStory(p);
            p.playerData.BuildData = built;
            p.playerData.SetPetUsable(pet - 1);
            p.playerData.SelectedPetID = pet;
        });
        // Seeding before the start press makes pieces and rolls repeat on every run, which checks
        // such as the undo's current-piece comparison and the refresh loop in hard mode depend on.
        // The one-second wait lets the play scene come up before the caller touches its
        // singletons.
        s.Run("seed 1", "press LobbyManager." + (hard ? "HardModeGameStart" : "GameStart"), "wait 1");
        return s;
    }

    /// <summary>Puts numbers on cells: pairs of cell index and number.</summary>
    static void Board(params int[] cellAndNumber) {
        // Reads the array two entries at a time, so the length must be even or the last pair reads
        // past the end. Example: Board(8, 1, 10, 1) puts 1 on cell 8 and 1 on cell 10.
        for (int i = 0; i < cellAndNumber.Length; i += 2)
            CellAt(cellAndNumber[i]).SetCellData(cellAndNumber[i + 1]);
    }

    /// <summary>
    /// Cells are the children of PlayManager's Cells object, taken by index. The tests treat
    /// indices 0 to 18 as the whole board, as the full-board test fills exactly 19 cells.
    /// </summary>
    static CellBehaviour CellAt(int index) => PlayManager.Instance.Cells.transform.GetChild(index).GetComponent<CellBehaviour>();
    /// <summary>
    /// The number a cell holds; the assertions treat 0 as an empty cell.
    /// </summary>
    static int Cell(int index) => CellAt(index).cellData;

    /// <summary>Makes the next piece (one number, or a pair) and lets it come in.</summary>
    static void Next(Session s, int first, int second = 0) {
        // Clearing first drops whatever piece was waiting, so the drag that follows always uses
        // the numbers given here. A second of 0 makes a single piece, as the undo test reads { 1,
        // 0 } back.
        NextCellManager.Instance.ClearCurrent();
        NextCellManager.Instance.GenerateNextCell(new[] { first, second });
        s.Run("wait 1");
    }

    /// <summary>Runs the command (a drag), waits for the turn to end and returns what show prints then.</summary>
    static string Turn(Session s, string command) {
        // A caller can pass "wait 0" as the command just to wait out a turn that an earlier drag
        // started.
        s.Run(command, "wait 0.5");
        // Polls every half second, at most 40 times (20 more seconds). It stops once the game is
        // back in Playing and the first next-piece slot is active again, which marks the end of
        // merges, attacks and the new piece's entry. If the limit passes, show is taken anyway and
        // the caller's assertions decide.
        for (int i = 0; i < 40 && !(PlayManager.Instance.gameState == GameState.Playing && NextCellManager.Instance.NextCells[0].gameObject.activeSelf); i++) s.Run("wait 0.5");
        return s.Run("show");
    }

    /// <summary>
    /// Read afresh on each use, since a restart or a new Session replaces PlayManager.Instance and
    /// its pet.
    /// </summary>
    static PetData Pet => PlayManager.Instance.pet.petData;
    static IntruderManager Intruder => PlayManager.Instance.intruder;

    [Fact]
    public void AStartedRunShowsTheEmptyBoardTheFirstIntruderAndThePartner() {
        using var s = StartRun();
        var shown = s.Run("show");
        // Show prints no line starting with Cells/ until some cell holds a piece.
        Assert.DoesNotContain("Cells/", shown);
        Assert.Contains("TopUI/ScoreText: 0", shown);
        Assert.Contains("TopUI/HighScoreText: 0", shown);
        Assert.Contains($"PlayerHP/HPText: {Pet.PetHP} / {Pet.PetHP}", shown);
        Assert.Contains("ManaGage: 0%", shown);
        // 180 is the level 1 intruder's full HP, which later tests subtract damage from.
        Assert.Contains("Intruder/HPText: 180 / 180", shown);
        Assert.Contains("IntruderLevelText: LEVEL 1", shown);
        Assert.Contains("NextCellManager/NextCell0/Character/Piece", shown);
        Assert.Contains("PotionButton/CostText: 100", shown);
        Assert.Equal(1, Intruder.CurrentIntruderData.petID);
        Assert.Equal(0, Intruder.AttackGage.Count);
        Assert.Equal(19, Pet.petID);
        Assert.True(GameUI.Instance.EmoticonList.transform.GetChild((int)EmoticonType.Joy).gameObject.activeSelf);
    }

    [Fact]
    public void PiecesArePlacedTurnedAndMergedAndAMistakeChangesNothing() {
        using var s = StartRun();
        var audio = AudioManager.Instance;
        // The large HP keeps the intruder alive through the merges, so no kill or level change
        // alters the score checked below.
        Intruder.CurrentHP = 10000;
        Board(8, 1, 10, 1, 4, 2, 5, 2, 13, 3, 14, 3);
        Next(s, 1);
        s.Run("drag NextCell0 Cell8");                  // a filled cell
        Assert.Equal("ACTION_ERROR", audio.SFXAudio.oneShots[^1].name);
        s.Run("drag NextCell0 Pet");                    // off the board
        Assert.Equal("ACTION_ERROR", audio.SFXAudio.oneShots[^1].name);
        // A refused drag must leave the piece back at its slot position (0, -3.5), with the target
        // cell still empty and the piece unchanged.
        Assert.Equal(new Vector3(0, -3.5f), NextCellManager.Instance.transform.position);
        Assert.Equal(0, Cell(9));
        Assert.Equal(1, (int)NextCellManager.Instance.NextCells[0].cellData);

        Assert.Contains("ComboText: 3COMBO!", s.Run("drag NextCell0 Cell9", "wait 2", "show"));   // 1s merge into 2, 2s into 3, 3s into 4
        var shown = s.Run("wait 2.2", "show");
        Assert.Equal(4, Cell(9));
        Assert.True(new[] { 8, 10, 4, 5, 13, 14 }.All(c => Cell(c) == 0));
        Assert.DoesNotContain("COMBO!", shown);                                                  // faded out
        Assert.Contains("SpecialComboPanel/ComboTitle: TRIPLE CHAIN", shown);
        shown = s.Run("wait 1.5", "show");
        Assert.Contains("GreatText(Clone): GREAT!", shown);
        Assert.Contains("BonusText: +50", shown);
        int score = 18 * (10 + Pet.AttackPoint) + 100;   // three cells a merge, times the combo count 1, 2, 3, and the special combo
        // With attack a, each merge of three cells scores 3 × (10 + a) times its combo count, so
        // the counts 1, 2 and 3 give 3 + 6 + 9 = 18 lots. For example, a = 2 gives 18 × 12 + 100 =
        // 316, shown with thousands separators by N0.
        Assert.Contains($"TopUI/ScoreText: {score:N0}", shown);
        Assert.Contains($"TopUI/HighScoreText: {score:N0}", shown);
        // Waiting out the turn lets the earned coins settle before EarnCoin is read.
        Turn(s, "wait 0");
        Assert.Equal(5 + 50, (int)PlayManager.Instance.EarnCoin);     // the partner's 5 for a merge of 1s, and the great combo's 50

        Board(0, 7, 1, 7, 6, 3);                        // the top number clears itself and the cells around it
        Next(s, 7);
        // No higher number follows 7, so the three 7s clear instead of merging, and the clear
        // reaches cell 6.
        Turn(s, "drag NextCell0 Cell2");
        Assert.True(new[] { 0, 1, 2, 6 }.All(c => Cell(c) == 0));

        Next(s, 5, 6);
        // The press passes true to Rotate, and the half-second wait lets the turning finish before
        // the drag. The second number then lands at cell 12 instead of its unturned place.
        s.Run("press NextCellManager.Rotate true", "wait 0.5");
        Turn(s, "drag NextCell0 Cell16");
        Assert.Equal(5, Cell(16));
        Assert.Equal(6, Cell(12));                      // the pair's second number, turned to the upper left
    }

    [Fact]
    public void ASevensClearSummonsItsMonsterInItsOwnTurn() {
        using var s = StartRun();
        Board(8, 7, 10, 7, 4, 1, 5, 2);
        Next(s, 7);
        var shown = Turn(s, "drag NextCell0 Cell9");
        Assert.True(new[] { 8, 9, 10, 4, 5 }.All(c => Cell(c) == 0));
        // The intruder's HP must fall by exactly the points the turn scored, so score and damage
        // are the same figure here.
        Assert.Contains($"Intruder/HPText: {180 - PlayManager.Instance.Score} / 180", shown);
    }

    [Fact]
    public void MergesHitTheIntruderWhoseAttacksTakeHpUnlessTheShieldBlocks() {
        using var s = StartRun();
        var guards = WeaponGuardManager.Instance;
        var player = PlayManager.Instance.player;
        guards.SetGuardData(200);
        Board(8, 1, 10, 1, 5, 2);
        Next(s, 1);
        var shown = s.Run("drag NextCell0 Cell9", "wait 2", "show");
        // Three merged cells each hit for 10 plus the partner's attack, so a = 2 would give 3 × 12
        // = 36 damage.
        int hit = 3 * (10 + Pet.AttackPoint);
        Assert.Contains($"DamageText(Clone): {hit}", shown);
        Assert.Contains($"Intruder/HPText: {180 - hit} / 180", shown);
        Assert.Contains("AttackTimerText: 1", Turn(s, "wait 0"));

        // Level 4 with 1 HP makes the next merge a kill. The level 5 intruder that follows has 500
        // HP and is announced by the boss panel.
        Intruder.CurrentLevel = 4;
        Intruder.CurrentHP = 1;
        Next(s, 2);
        shown = s.Run("drag NextCell0 Cell4", "wait 2", "show");         // monsters of 2 break the last guard
        Assert.True(guards.ShieldCreated);
        Assert.Contains("SHIELD READY!", shown);
        Assert.Contains("BossAppearPanel/BossName: " + Intruder.NextIntruderData.petName, s.Run("wait 2", "show"));
        shown = Turn(s, "wait 0");
        Assert.Contains("IntruderLevelText: LEVEL 5", shown);
        Assert.Contains("Intruder/HPText: 500 / 500", shown);
        Assert.Equal(5 + 16, (int)PlayManager.Instance.EarnCoin);     // a merge of 1s, and the level 4 intruder's 16

        int hp = player.CurrentHP;
        // A cooldown count of 5 makes the intruder attack at the end of this turn. The shield made
        // by the broken guards takes the hit, shows Miss!!, leaves HP unchanged and is used up.
        Intruder.attackCoolTimeCount = 5;
        Next(s, 1);
        shown = s.Run("drag NextCell0 Cell16", "wait 2", "show");
        Assert.Contains("Miss!!", shown);
        Assert.Equal(hp, player.CurrentHP);
        Assert.False(guards.ShieldCreated);
        // Once the shield is spent, the next guard set's popup shows its MiniCell images again.
        Assert.Contains(GameUI.Instance.NextShieldCellImages, i => i.gameObject.activeSelf && i.sprite.name.StartsWith("MiniCell"));

        Turn(s, "wait 0");
        // With 3 HP and no shield the same attack leaves the player at 0. The run enters GameOver,
        // and the continue panel opens with its countdown.
        player.CurrentHP = 3;
        Intruder.attackCoolTimeCount = 5;
        Next(s, 1);
        shown = s.Run("drag NextCell0 Cell18", "wait 5", "show");
        Assert.Contains($"PlayerHP/HPText: 0 / {player.InitHP}", shown);
        Assert.Equal(GameState.GameOver, PlayManager.Instance.gameState);
        Assert.Contains("ContinuePanel/Canvas/Dialog/TimeBarText:", shown);
    }

    static ManaSystem Mana => ManaSystem.Instance;
    /// <summary>
    /// True only when the boss emoticon list is shown and the child at the type's index is active.
    /// The enum's order must therefore match the order of the list's children.
    /// </summary>
    static bool BossShows(EmoticonType type) => PlayManager.Instance.bossSkillManager.BossEmoticonList.activeSelf
        && PlayManager.Instance.bossSkillManager.BossEmoticonList.transform.GetChild((int)type).gameObject.activeSelf;

    /// <summary>The current intruder uses the skill of that intruder pet.</summary>
    static void Skill(int pet) {
        // Swapping the current intruder's pet data before activating lets any intruder cast any
        // pet's skill at once, outside the turn cycle.
        Intruder.CurrentIntruder.SetPetData(PetDataManager.Instance.GetPetData(pet));
        Intruder.CurrentIntruder.SkillActivate();
    }

    /// <summary>
    /// Finds an overlay such as IceCell or StoneCell that a skill placed under the cell, or null
    /// when there is none.
    /// </summary>
    static T Over<T>(int cell) => CellAt(cell).GetComponentInChildren<T>();

    [Fact]
    public void IntrudersFreezePetrifyBurnDrainAndSilenceAndTheBossShowsItsFace() {
        using (var s = StartRun()) {
            Board(8, 1, 10, 1);
            Skill(7);                                           // ice on both pieces
            Assert.Contains("SkillTitleText: FREEZE!", s.Run("show"));
            Assert.True(BossShows(EmoticonType.IceCell));
            Next(s, 1);
            Turn(s, "drag NextCell0 Cell9");
            Assert.Equal((2, 1, 1), (Cell(9), Cell(8), Cell(10)));   // the iced pieces stay
            // The ice keeps 1 HP. The upgrader tap below both breaks it and raises the 1 to 2.
            Assert.Equal(1, Over<IceCell>(8).HP);
            s.Run("press PlayManager.UseItemUpgrader", "tap Cell8", "wait 3");   // breaks the ice and raises the piece
            Assert.Equal(2, Cell(8));

            Skill(9);                                           // stone on the one free piece
            // Cell 9 held the merged 2. Petrify empties it and puts down a stone whose turn count
            // the next turn lowers by one.
            Assert.Equal(0, Cell(9));
            int turns = Over<StoneCell>(9).TurnDuration;
            Assert.Contains($"Cell9/StoneCell(Clone)/TurnLeftText: {turns}", s.Run("show"));
            Assert.Contains("SkillTitleText: PETRIFY!", s.Run("show"));

            Mana.SetMana(50);
            Skill(4);                                           // grade 2: 30 mana burnt
            Assert.Equal(20, Mana.Mana);
            Assert.True(BossShows(EmoticonType.Mana));
            Skill(6);                                           // grade 2: mana generation 5 less 2
            Assert.Equal(3, Mana.ManaGeneration);
            Skill(5);                                           // one skill button silenced for 10 turns
            var locked = GameUI.Instance.SkillButtons.Single(b => b.IsLock);
            Assert.Contains($"{locked.name}/LockerImage/LockText: 10", s.Run("show"));
            Assert.True(BossShows(EmoticonType.Laugh));
            Next(s, 1);
            var shown = Turn(s, "drag NextCell0 Cell16");
            // 23 is the 20 left after the burn plus one turn's drained generation of 3.
            Assert.Equal(23, Mana.Mana);
            Assert.Contains($"Cell9/StoneCell(Clone)/TurnLeftText: {turns - 1}", shown);
            Assert.Contains($"{locked.name}/LockerImage/LockText: 9", shown);
        }
        using (var s = StartRun()) {
            Board(0, 1, 2, 1, 4, 2, 6, 2, 8, 3);
            Skill(7);                                           // grade 3: four of the five pieces iced
            // All IceCell objects can be counted because this is a fresh run, with no ice left
            // from the first block.
            Assert.Equal(4, Object.FindObjectsOfType<IceCell>().Length);
            bool walked = false;
            // The callback runs when the walk finishes, and the three-second wait gives it time to
            // fire.
            Intruder.NextIntruder.OnWalk(Vector3.zero, () => walked = true);   // a walk down as well
            s.Run("wait 3");
            Assert.True(walked);
        }
        using (var s = StartRun(34)) {                          // the Beholder withstands mana burn
            Mana.SetMana(50);
            Skill(4);
            // Mana stays at 50, and the boss shows the embarrassed face instead of the mana one.
            Assert.Equal(50, Mana.Mana);
            Assert.True(BossShows(EmoticonType.Embarrassed));
        }
    }

    [Fact]
    public void EachPartnerActsAsItsAbilitySaysAndATapShowsIt() {
        using (var s = StartRun()) {
            var pet = PlayManager.Instance.pet.petData;
            var shown = s.Run("tap Pet", "show");
            // Show prints each text on one line, so newlines in the explanation and ability are
            // replaced by spaces before comparing. The ability is wrapped in a red colour tag.
            Assert.Contains("TextWithImagePanel/imageText: " + (pet.explainText + "\n\n<color=red>" + pet.abilityText + "</color>").Replace("\n", " "), shown);
            Assert.Contains("Each merge of 1s: +5 coins.", shown);
        }
        using (var s = StartRun(15)) {                          // Hero Magician: fireball, change and undo cost 5 less
            var shown = s.Run("show");
            Assert.Contains("FireballButton/CostText: 50", shown);
            Assert.Contains("ChangeButton/CostText: 40", shown);
            Assert.Contains("UndoButton/CostText: 35", shown);
        }
        using (var s = StartRun(16)) {                          // Hero Priestess: max mana 150 and 2 more each turn
            Next(s, 1);
            Turn(s, "drag NextCell0 Cell9");
            // One turn after starting at 0 mana gives 5 + 2 = 7, against a maximum raised to 150.
            Assert.Equal((150f, 7f), (Mana.InitMaxMana, Mana.Mana));
        }
        using (var s = StartRun(3)) {                           // Novice Archer: attack 5 more at low mana
            Board(8, 1, 10, 1);
            Next(s, 1);
            Turn(s, "drag NextCell0 Cell9");
            // The attack here is taken as 2, plus the ability's 5 at low mana: 3 cells × 17 = 51
            // points.
            Assert.Equal(3 * (10 + 2 + 5), PlayManager.Instance.Score);
        }
        using (var s = StartRun(17)) {                          // Zad: +20 at half HP or more, on top of 1 a boss
            (Intruder.CurrentIntruderData.IsBoss, Intruder.CurrentHP) = (true, 1);
            Board(8, 1, 10, 1);
            Next(s, 1);
            Turn(s, "drag NextCell0 Cell9");
            Board(3, 1, 4, 1);
            Next(s, 1);
            Assert.Contains($"AttackPointText: {Pet.AttackPoint + 21}", Turn(s, "drag NextCell0 Cell5"));
        }
        using (var s = StartRun(1)) {                           // Novice Boy: 20 coins for each intruder defeated
            Intruder.CurrentHP = 1;
            Board(8, 1, 10, 1);
            Next(s, 1);
            Turn(s, "drag NextCell0 Cell9");
            Assert.Equal(20 + 4, (int)PlayManager.Instance.EarnCoin);
        }
    }

    [Fact]
    public void AKillUndoesADrainAndKeepsThePartnersManaGeneration() {
        using var s = StartRun(3);                              // Novice Archer: 6 mana a turn
        Skill(6);                                               // drained by 2
        // The Novice Archer's 6 less the 2 drained.
        Assert.Equal(4f, Mana.ManaGeneration);
        Intruder.CurrentHP = 1;
        Board(8, 1, 10, 1);
        Next(s, 1);
        Turn(s, "drag NextCell0 Cell9");
        // The kill gives back 6, not the usual 5, so the reset keeps the partner's own generation.
        Assert.Equal(6f, Mana.ManaGeneration);
    }

    [Fact]
    public void TheThiefsSkillCostShowsNoCoinsBelowZero() {
        using var s = StartRun(6);
        Mana.SetMana(100);
        // The change skill's coin cost meets an empty coin total. Both the display and EarnCoin
        // must stay at 0.
        Shows(s.Run("press PlayManager.UseItemChangeCurrent", "wait 2", "show"), "TopUI/EarnCoinText: 0");
        Assert.Equal(0, (int)PlayManager.Instance.EarnCoin);
    }

    [Fact]
    public void ZealotCountsTheEmptyBoardAndToolShopLadyAddsHerManaOnce() {
        using (var s = StartRun(12)) {                          // Zealot: attack 5 more while half the board is empty
            Next(s, 1);
            // 11 is the attack shown with the Zealot's bonus after one turn on a nearly empty
            // board.
            Assert.Contains("AttackPointText: 11", Turn(s, "drag NextCell0 Cell9"));
        }
        using (var s = StartRun(8, built: 1 | 1 << 6)) {        // Tool Shop Lady with the Prison: 30 + 10 + 10 mana
            // A potion at 0 mana gives 30 + 10 + 10 = 50, which the gauge shows as 50%.
            Assert.Contains("ManaGage: 50%", s.Run("press PlayManager.UseManaPotion", "show"));
        }
    }

    [Fact]
    public void TheShieldPopupTheFullGaugeAndASilencedButtonShowWhatTheyHold() {
        using var s = StartRun();
        var ui = GameUI.Instance;
        ui.ShowNextShieldPopup(new[] { 1, 2, 3 });
        // The second popup replaces the first. The 0 leaves its image hidden, and each shown image
        // takes the MiniCell sprite of its number.
        ui.ShowNextShieldPopup(new[] { 3, 0, 2 });            // a gap in the guard set
        Assert.Equal(new[] { true, true, false }, ui.NextShieldCellImages.Select(i => i.gameObject.activeSelf));
        Assert.Equal("MiniCell2", ui.NextShieldCellImages[1].sprite.name);
        PlayManager.Instance.comboManager.ShowTextByComboCount(2, 1f);
        PlayManager.Instance.comboManager.ShowTextByComboCount(3, 1f);   // a second combo while the first waits
        // No combo text lingers 1.5 seconds later, and both rewards still count: 10 for the combo
        // of 2 and 50 for the combo of 3.
        Assert.DoesNotContain("GoodText(Clone)", s.Run("wait 1.5", "show"));
        Assert.Equal(10 + 50, (int)PlayManager.Instance.EarnCoin);

        // Bit 3 of the mask picks skill button 3, silenced for 10 turns.
        PlayManager.Instance.bossSkillManager.SilenceSkill(1 << 3, 10);   // undo silenced
        // Cooldown 4 leaves the gauge full at 5 after the turn, and its first gauge then blinks.
        Intruder.attackCoolTimeCount = 4;
        Next(s, 1);
        Turn(s, "drag NextCell0 Cell9");
        Assert.True(ui.SkillButtons[3].IsLock);
        // Eight samples 0.05 seconds apart cover 0.4 seconds, and the blink must show both states
        // among them.
        var blinks = Enumerable.Range(0, 8).Select(_ => { s.Run("wait 0.05"); return Intruder.AttackGage.Gages[0].enabled; }).ToList();
        Assert.Equal(5, Intruder.AttackGage.Count);
        Assert.Contains(true, blinks);
        Assert.Contains(false, blinks);
    }

    [Fact]
    public void APanelInFrontOfTheWorldKeepsTapsAndDragsFromIt() {
        using (var s = StartRun()) {
            Next(s, 1);
            // The pause panel sits in front of the board, so this drag places nothing. The same
            // drag after closing the panel places the 1.
            s.Run("press PlayManager.OnPause", "drag NextCell0 Cell13", "wait 1");
            Assert.Equal(0, Cell(13));
            s.Run("press PausePanel.Close", "drag NextCell0 Cell13", "wait 1");
            Assert.Equal(1, Cell(13));
        }
        // BuildData 3 sets bits 0 and 1, so two rooms exist. Room 0's panel opens on the first
        // tap, and the tap on Room1 must not replace its explain text.
        using (var s = Lobby.Enter(setup: p => { Lobby.PastStory(p); p.playerData.BuildData = 3; }))
            Shows(s.Run("tap Room0", "tap Room1", "show"), "ExplainText: " + TextDataManager.Instance.GetText("UI_BUILDING_EXPLAIN_0").Replace("\n", " "));
    }

    [Fact]
    public void ASevenOnTheBoardCyclesItsEdgeColourWithoutAnError() {
        using var s = StartRun();
        Board(9, 7);
        // Logged collects the log written during the wait while the 7's edge colour cycles. No
        // exception text may appear in it.
        Assert.DoesNotContain("Exception", Lobby.Logged(() => s.Run("wait 1")));
    }

    [Fact]
    public void AKillUnderTheAbsorbBuffShowsWhatItGave() {
        using var s = StartRun();
        GameUI.Instance.levelUpPanel.absorbManaBuff.StartBuff();
        Intruder.CurrentHP = 1;
        Board(8, 1, 10, 1);
        Next(s, 1);
        // The buff is started by hand, so the kill gives 20 mana and shows that amount.
        Shows(s.Run("drag NextCell0 Cell9", "wait 3", "show"), "AbsorbManaText: +20 MANA");
    }

    // ---- the run's other jobs ----

    static PlayerData Player => GameParameter.Instance.playerData;
    /// <summary>
    /// Each line is checked as a substring of the whole show text, so the order and position of
    /// lines are never checked.
    /// </summary>
    static void Shows(string shown, params string[] lines) { foreach (var line in lines) Assert.Contains(line, shown); }

    /// <summary>The intruder's next attack takes the last HP: the turn of a piece dropped on that cell ends the run.</summary>
    static string Die(Session s, int cell, string wait = "wait 5") {
        (PlayManager.Instance.player.CurrentHP, Intruder.attackCoolTimeCount) = (1, 5);
        Next(s, 1);
        // HP 1 and cooldown 5 make this turn's attack fatal. The default five-second wait lets the
        // continue panel open before show.
        return s.Run("drag NextCell0 Cell" + cell, wait, "show");
    }

    [Fact]
    public void SkillsTakeTheirManaOrGemsAndRaiseTheirCostsAndTooLittleUsesNothing() {
        using var s = StartRun();
        Board(8, 2, 10, 3);
        Mana.SetMana(50);
        // At 50 mana the fireball is refused with a dialog, so the tap below leaves cell 8 at 2
        // and mana at 50.
        Shows(s.Run("press PlayManager.UseItemDestoyer", "show"), "DialogText: Not enough mana.");
        s.Run("tap Cell8", "wait 2");
        Assert.Equal((2, 50f), (Cell(8), Mana.Mana));
        // The coins go from 5,000 to 4,900 for the potion, and its next price doubles.
        Shows(s.Run("press PlayManager.UseManaPotion", "wait 1", "show"), "TopUI/CoinText: 4,900", "PotionButton/CostText: 200");   // 30 mana
        Shows(s.Run("press PlayManager.UseItemDestoyer", "show"), "InformationText: Tap a piece to destroy it.");
        s.Run("tap Cell8", "tap Cell10", "wait 3");                 // a second tap while the fireball flies
        // The potion raised mana to 80 and the fireball cost 55, leaving 25. The second tap during
        // the flight leaves cell 10 at 3.
        Assert.Equal((0, 3, 25f), (Cell(8), Cell(10), Mana.Mana));
        Shows(s.Run("press PlayManager.UseItemUpgrader", "show"), "InformationText: Tap a piece to upgrade it.");
        // Two taps on one cell upgrade it once, from 3 to 4. That takes 2 gems (50 to 48), and the
        // next upgrade costs 4.
        Shows(s.Run("tap Cell10", "tap Cell10", "wait 3", "show"), "Cell10/Character/Piece4(Clone): 4", "TopUI/DiaText: 48", "UpgraderButton/CostText: 4");

        Mana.SetMana(100);
        var before = NextCellManager.Instance.GetCurrentData();
        s.Run("press PlayManager.UseItemChangeCurrent", "wait 2");
        Assert.NotEqual(before, NextCellManager.Instance.GetCurrentData());
        // The change took 45 of the 100 mana.
        Assert.Equal(55f, Mana.Mana);
        Next(s, 1);
        Turn(s, "drag NextCell0 Cell9");
        s.Run("press PlayManager.UseItemUndo", "wait 1");
        Assert.Equal((0, 60f - 40f), (Cell(9), Mana.Mana));      // the turn's 5, less the undo's 40
        // The undo also puts the placed 1 back as the current piece.
        Assert.Equal(new[] { 1, 0 }, NextCellManager.Instance.GetCurrentData());

        Player.Diamond = 1;
        // One gem is below the upgrader's cost of 4, so the tap after the dialog leaves cell 10 at
        // 4.
        Shows(s.Run("press PlayManager.UseItemUpgrader", "show"), "DialogText: Not enough gems.");
        s.Run("tap Cell10", "wait 1");
        Assert.Equal(4, Cell(10));
    }

    [Fact]
    public void GemItemsPayWhenMergedAndAFullBoardCostsHalfTheHp() {
        using var s = StartRun();
        Assert.True(RandomItemCellCreator.Instance.ItemCreate(false));     // made without a roll, whatever the chance
        RandomItemCellCreator.Instance.createChance = 1;
        Next(s, 1);
        Turn(s, "drag NextCell0 Cell9");
        var item = Object.FindObjectsOfType<RandomItemCell>().Single();
        var cell = item.transform.parent.GetComponent<CellBehaviour>();
        // Takes the neighbours in all six directions and skips those at the board's edge, where
        // GetConnectedCell returns null.
        var around = Enumerable.Range(0, 6).Select(d => cell.GetConnectedCell((CellDirection)d)).Where(c => c != null).ToList();
        for (int i = 0; i < 19; i++) CellAt(i).SetCellData(0);
        // The board is emptied, then the item's cell and one neighbour get a 1. Dropping a 1 on a
        // second neighbour merges three cells over the gem.
        cell.SetCellData(1);
        around[0].SetCellData(1);
        Next(s, 1);
        // The gems go from 50 to 50 plus the item's amount.
        Shows(Turn(s, "drag NextCell0 " + around[1].name), $"TopUI/DiaText: {50 + item.amount}");   // merged over the gem

        RandomItemCellCreator.Instance.createChance = 0;
        int[] colours = { 2, 3, 4, 3, 4, 2, 3, 4, 2, 3, 4, 2, 3, 4, 2, 3, 2, 3, 4 };   // no two neighbours alike
        // Fills 18 cells, so the drop on cell 18 fills the board and no neighbour can merge.
        for (int i = 0; i < 18; i++) CellAt(i).SetCellData(colours[i]);
        Next(s, colours[18]);
        Shows(s.Run("drag NextCell0 Cell18", "wait 1", "show"), "NoMoreSpaceText/Text: NO MORE SPACE!");
        // The full board costs half of the 50 HP, then the centre and its ring are emptied and
        // play goes on.
        Shows(Turn(s, "wait 0"), "PlayerHP/HPText: 25 / 50");
        Assert.True(new[] { 9, 4, 5, 8, 10, 13, 14 }.All(c => Cell(c) == 0));   // the centre and its ring cleared
        Assert.Equal(GameState.Playing, PlayManager.Instance.gameState);
    }

    [Fact]
    public void AtHpZeroTheRunCountsDownContinuesOnceAndThenShowsItsResults() {
        string path, shown = "";
        using (var s = StartRun()) {
            path = s.DataPath;
            PlayManager.Instance.Score = 1200;
            // Reads the single digit of seconds left. One ReduceTimer press must then show one
            // less.
            int left = int.Parse(System.Text.RegularExpressions.Regex.Match(Die(s, 16), "ContinuePanel/Canvas/Dialog/TimeBarText: (\\d)").Groups[1].Value);
            Shows(s.Run("press ContinuePanel.ReduceTimer", "show"), $"TimeBarText: {left - 1}");
            // The ad continue brings the player back at 40 of 50 HP.
            Shows(s.Run("press ContinuePanel.OnWatchAd", "wait 0.5", "press ContinuePanel.OnContinueButtonClick", "wait 1", "show"), "PlayerHP/HPText: 40 / 50");
            Assert.Equal(GameState.Playing, PlayManager.Instance.gameState);

            GameParameter.Instance.PlayCount = 5;
            // The second death ends the run because the continue was used. Ten seconds let the
            // results count up and the rating panel open.
            string log = Lobby.Logged(() => shown = Die(s, 18, "wait 10"));
            Shows(shown, "GameOverPanel/Canvas/Dialog/ScoreText: 1,200", "EvaluationText: NEW BEST!", "TotalCoinText: 60",   // 1,200 × 0.05
                "NewPartnerPanel/Canvas/Dialog/PetNameText: Imp");                                                            // Imp asks for 1,000
            Assert.Contains("Social.ReportProgress " + GPGSIds.achievement_beginner, log);
            Assert.False(Session.Find<RatingUsPanel>().GetComponent<UI_CanvasCameraPair>().IsClosed());
            // The coins go from 5,000 to 5,060 with the 60 from the score.
            Assert.Equal((1200, 5060), ((int)Player.HighScore, (int)Player.Coin));
            Shows(s.Run("press RatingUsPanel.OnNo", "press GameOverPanel.OnDoubleCoinAdWatch", "wait 0.5", "show"), "AdsBonusGoldText: +60");
            // The double-coin ad adds another 60. Saying No to rating stores 1 under the rating
            // key.
            Assert.Equal((5120, 1), ((int)Player.Coin, PlayerPrefs.GetInt(GameParameter.UserDoRatingName)));
            Assert.False(GameParameter.Instance.IsGameSaved);
        }
        using (var s = StartRun(path: path)) {                      // or 10 gems
            Die(s, 16);
            // Paying 10 gems (50 to 40) continues at 40 HP. The run must still be Playing after
            // the eight-second wait.
            s.Run("press ContinuePanel.OnRedPotionClick", "wait 8");   // the panel's time would have run out
            Assert.Equal((40, 40), ((int)Player.Diamond, PlayManager.Instance.player.CurrentHP));
            Assert.Equal(GameState.Playing, PlayManager.Instance.gameState);
        }
    }

    [Fact]
    public void TheDoubleCoinsRewardTakenWhileTheTotalCountsShowsTheCoinsAdded() {
        using var s = StartRun();
        PlayManager.Instance.Score = 1400;                       // 70 coins
        Die(s, 16, "wait 15");                                  // the continue panel's time runs out
        // The bonus equals the full 70 although the total was still counting when the ad was
        // taken.
        Shows(s.Run("press GameOverPanel.OnDoubleCoinAdWatch", "wait 0.5", "show"), "AdsBonusGoldText: +70");
    }

    [Fact]
    public void PauseAsksBeforeRestartOrLobbyAndAnExitWithSaveResumesOnTheNextLaunch() {
        string path, before;
        int gauge;
        using (var s = StartRun()) {
            path = s.DataPath;
            var play = PlayManager.Instance;
            // The "pause" command sends the app to the background and back. The restart then asks
            // before it does anything.
            Shows(s.Run("pause", "press PlayManager.GameRestart", "show"), "MessageBoxPanel/ContentText: If you quit now, this run will be lost. Quit anyway?");
            Assert.False(GameUI.Instance.pausePanel.pair.IsClosed());     // opened as the app came back
            s.Run("press MessageBoxPanel.OnCancel", "press PlayManager.GameRestart", "seed 1", "press MessageBoxPanel.OnOK", "wait 1");   // the interstitial, then the restart
            // A new PlayManager instance shows that the scene was reloaded.
            Assert.NotSame(play, PlayManager.Instance);
            Shows(s.Run("press PlayManager.OnPause", "press PlayManager.ToLobby", "press MessageBoxPanel.OnOK", "wait 1", "show"), "scene: Lobby");

            s.Run("press LobbyManager.GameStart", "wait 1");
            Board(8, 1, 10, 3);
            Next(s, 2, 5);
            Turn(s, "drag NextCell0 Cell9");
            Mana.SetMana(70);
            // Sets state the resumed run must restore: mana, the potion price, a silence on button
            // 2 (bit 2), a shield and the gauge count.
            PlayManager.Instance.ItemManaPotionCost = 400;
            PlayManager.Instance.bossSkillManager.SilenceSkill(1 << 2, 10);
            WeaponGuardManager.Instance.CreateShield();
            (before, gauge) = (s.Run("show"), Intruder.AttackGage.Count);
            Shows(s.Run("press PlayManager.OnPause", "press PlayManager.ExitWithSave", "show"), "MessageBoxPanel/ContentText: Save and go back to the lobby?");
            Shows(s.Run("press MessageBoxPanel.OnOK", "wait 1", "show"), "scene: Lobby");
        }
        using (var s = Lobby.Enter(new Session(path))) {
            var shown = s.Run("press LobbyManager.GameStart", "wait 1", "show");
            // && binds tighter than ||, so the AttackTimer exclusion filters only the Text:
            // clause. Every cell line, next-piece line and ManaGage line from before must
            // reappear.
            Shows(shown, before.Split('\n').Where(l => l.StartsWith("Cells/") || l.StartsWith("NextCellManager/") || l.Contains("Text: ") && !l.Contains("AttackTimer") || l.Contains("ManaGage")).ToArray());
            Assert.Equal(gauge, Intruder.AttackGage.Count);
            Assert.True(GameUI.Instance.SkillButtons[2].IsLock);
            Assert.True(WeaponGuardManager.Instance.ShieldCreated);
        }
    }

    [Fact]
    public void HardModeDrainsManaLevelsUpWithItsSkillsAndKeepsItsOwnBest() {
        string path;
        using (var s = StartRun(built: 1 | 1 << 4, hard: true)) {
            path = s.DataPath;
            // Hard mode starts with partner 40 instead of the selected 19, with the hard-mode
            // panel in place of the skill panel.
            Assert.Equal(40, Pet.petID);
            Assert.True(GameUI.Instance.HardModePanel.activeSelf && !GameUI.Instance.SkillPanel.activeSelf);
            Shows(s.Run("press HardModeIconClickHandler.OnClick", "show"), "Level up to unlock skills.");
            s.Run("press UIController.CloseUI", "press PlayManager.OnPause", "press PlayManager.ExitWithSave");
            // In hard mode the ExitWithSave press opens no message box.
            Assert.False(GameUI.Instance.messageBoxPanel.gameObject.activeSelf);        // no exit with save
            s.Run("press PausePanel.Close");
            Next(s, 1);
            Turn(s, "drag NextCell0 Cell0");
            Assert.Equal(95f, Mana.Mana);                          // 5 a turn

            (Intruder.CurrentLevel, Intruder.CurrentHP) = (5, 1);   // the boss falls: a level-up
            Board(8, 1, 10, 1);
            Next(s, 1);
            // A level 5 boss's fall opens the level-up panel, where a skill refresh costs 10 gems.
            Shows(Turn(s, "drag NextCell0 Cell9"), "LevelUpPanel/Canvas/Dialog/RefreshSkillCostText: 10");
            // One refresh takes 10 gems (50 to 40) and doubles the next refresh to 20.
            Shows(s.Run("press LevelUpPanel.OnRefreshSkill", "wait 0.6", "show"), "RefreshSkillCostText: 20", "TopUI/DiaText: 40");
            var items = GameUI.Instance.levelUpPanel.items;
            while (!items.Any(i => i.type == LevelUpSkillType.AbsorbManaBuff)) s.Run("press LevelUpPanel.OnRefreshSkill");
            var absorb = items.First(i => i.type == LevelUpSkillType.AbsorbManaBuff);
            Shows(s.Run($"press {absorb.name}.OnClickItem", "show"), "ExplainText: Mana drain Each defeated intruder gives 20 mana. Ends when a boss falls.");
            s.Run("press LevelUpPanel.ConfirmSkill", "wait 1");
            Assert.True(GameUI.Instance.BuffList.transform.GetChild(0).GetComponent<UnityEngine.UI.Image>().enabled);

            Intruder.CurrentHP = 1;
            Mana.SetMana(30);
            Board(3, 1, 4, 1);
            Next(s, 1);
            Turn(s, "drag NextCell0 Cell5");
            // The kill gives 20 on top of 30, less the turn's drain of 5. Any other mana that
            // comes in is allowed on top.
            Assert.True(Mana.Mana >= 30 + 20 - 5, "mana " + Mana.Mana);

            Mana.SetMana(3);                                       // mana gone: the run ends
            Next(s, 1);
            Turn(s, "drag NextCell0 Cell18");
            s.Run("wait 10");
            // The ten-second wait lets the results be saved, and the hard-mode best must equal the
            // run's score.
            Assert.Equal(PlayManager.Instance.Score, (int)Player.HardModeScore);
        }
        using (var s = StartRun(built: 1 | 1 << 4, hard: true, path: path)) {
            int best = Player.HardModeScore;
            Assert.True(best > 0);
            Shows(s.Run("show"), $"TopUI/HighScoreText: {best:N0}");
            Player.HighScore = 0;                                  // a normal best below the hard one
            PlayManager.Instance.Score = 1;
            // With a score of 1 and a normal best of 0, the top bar still shows the hard best.
            Shows(s.Run("show"), $"TopUI/HighScoreText: {best:N0}");
        }
    }

    [Fact]
    public void GemsOrAnAdBuyCoinsInARun() {
        using var s = StartRun();
        // Pack 0 trades 10 gems for 1,000 coins: 5,000 to 6,000 coins and 50 to 40 gems.
        Shows(s.Run("press ExchangeCoinPanel.Show", "wait 1", "press PurchaseCoinManager.PurchaseCoin 0", "wait 1", "show"), "TopUI/CoinText: 6,000", "TopUI/DiaText: 40");
        Shows(s.Run("press PurchaseCoinManager.PurchaseCoin 1", "wait 1", "show"), "TopUI/CoinText: 6,000");   // 50 gems: too few
        // The ad adds 2,000 coins and removes the ad item.
        Shows(s.Run("press PurchaseCoinManager.OnWatchAd", "wait 1", "show"), "TopUI/CoinText: 8,000");
        Assert.False(GameObject.Find("ItemAD"));
        // The stored coin count matches the display.
        Assert.Equal(8000, CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt(GameParameter.CoinDataName, 0));
    }

    [Fact]
    public void UndoRestoresUnderIceAResumedToolShopLadyKeepsHerPriceAndEachBandIsReported() {
        string path;
        using (var s = StartRun(8)) {
            path = s.DataPath;
            // Tool Shop Lady's potion costs 110 rather than 100.
            Shows(s.Run("show"), "PotionButton/CostText: 110");
            Next(s, 1);
            Turn(s, "drag NextCell0 Cell9");
            // Ice goes on the cell where the 1 landed, and the undo must still empty that cell.
            PlayManager.Instance.bossSkillManager.CreateCell(BossSkillType.IceCell, CellAt(9));
            Mana.SetMana(100);
            s.Run("press PlayManager.UseItemUndo", "wait 1");
            Assert.Equal(0, Cell(9));
            s.Run("press PlayManager.OnPause", "press PlayManager.ExitWithSave", "press MessageBoxPanel.OnOK", "wait 1");
        }
        // After resuming, the price must still be 110, not raised a second time.
        using (var s = StartRun(8, path: path)) Shows(s.Run("show"), "PotionButton/CostText: 110");
        using (var s = StartRun()) {
            PlayManager.Instance.Score = 80000;
            // 80,000 points reach the expert achievement but not the elite one.
            var log = Lobby.Logged(() => Die(s, 16, "wait 14"));
            Assert.Contains("Social.ReportProgress " + GPGSIds.achievement_expert, log);
            Assert.DoesNotContain(GPGSIds.achievement_elite, log);
        }
    }
}

public class TutorialEventTests {
    /// <summary>
    /// Same lookup as GameTests: the cell at a child index of the Cells object.
    /// </summary>
    static CellBehaviour CellAt(int index) => PlayManager.Instance.Cells.transform.GetChild(index).GetComponent<CellBehaviour>();
    static bool GuideOpen => !UI_TutorialGuidePanel.Instance.pair.IsClosed();
    /// <summary>
    /// Reads the saved progress number from the obscured prefs, or 0 when nothing is saved.
    /// </summary>
    static int SavedProgress => CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt(ScenraioProcessData.SaveProgressNumberName, 0);

    static Session Run(int progress) {
        // Sets the scenario progress the run starts from. |= adds bit 4 to BuildData while keeping
        // the other bits, the same bit the hard-mode runs set.
        var s = Lobby.Enter(setup: p => { Lobby.PastStory(p); p.scenarioData.progress_number = progress; p.playerData.BuildData |= 1 << 4; });
        s.Run("seed 1", "press LobbyManager.GameStart", "wait 1");
        return s;
    }

    [Fact]
    public void TheFirstRunsTutorialPlaysEachEventAtItsMomentAndSavesItsProgress() {
        using var s = Run(2);
        Assert.Contains("DialogText: ", s.Run("wait 3", "show"));
        // Clicks through each bubble until the dialogue ends.
        Lobby.TalkThrough(s);                                  // its last bubble opens the tutorial
        Assert.Contains("scene: Tutorial", s.Run("show"));
        s.Run("press TutorialManager.OnCloseButtonClick", "press TutorialManager.OnExitTutorial", "wait 2");
        Assert.Contains("DialogText: Nicely placed, Master.", s.Run("tap DialogueBox", "show"));   // the first piece
        s.Run("key escape");                                     // Back leaves the story going on
        Lobby.TalkThrough(s);
        Assert.Contains("TutorialGuidePanel/Canvas/Dialog/TitleText: ", s.Run("show"));
        Assert.True(UI_TutorialGuidePanel.Instance.TutorialPages[0].activeSelf);
        s.Run("press UI_TutorialGuidePanel.Show 2");            // pages through
        Assert.True(UI_TutorialGuidePanel.Instance.TutorialPages[2].activeSelf);
        s.Run("tap TutorialGuidePanel/Canvas/Dialog/CloseButton");
        // Closing the guide saves progress 4.
        Assert.Equal(4, SavedProgress);

        NextCellManager.Instance.ClearCurrent();                // the first pair
        NextCellManager.Instance.GenerateNextCell(new[] { 1, 2 });
        s.Run("wait 1");
        Lobby.TalkThrough(s);
        // A pair of pieces brings the rotate guide.
        Assert.True(GameObject.Find("RotateButtonGuide").activeSelf);
        s.Run("tap TutorialGuidePanel/Canvas/Dialog/CloseButton");

        PlayManager.Instance.intruder.AttackGage.SetAttackGage(5);   // a full attack gauge
        s.Run("wait 1");
        Lobby.TalkThrough(s);
        Assert.True(GuideOpen);
        s.Run("tap TutorialGuidePanel/Canvas/Dialog/CloseButton");
        // Progress 6 is saved after the attack-gauge guide.
        Assert.Equal(6, SavedProgress);

        // Fills the empty cells among the first 14 with alternating 4s and 5s, so at most five
        // cells stay free and the skill tutorial starts.
        for (int i = 0; i < 14; i++) if (CellAt(i).cellData == 0) CellAt(i).SetCellData(i % 2 == 0 ? 4 : 5);
        NextCellManager.Instance.ClearCurrent();                // five or fewer cells left
        NextCellManager.Instance.GenerateNextCell(new[] { 1, 0 });
        s.Run("wait 1");
        Lobby.TalkThrough(s);
        Assert.Contains("SkillDesc/DescText: ", s.Run("press UI_SkillDescPanelController.OnButtonClick 1", "show"));
        s.Run("tap TutorialGuidePanel/Canvas/Dialog/CloseButton");
        // Progress 7 is saved after the skill guide.
        Assert.Equal(7, SavedProgress);
    }

    [Fact]
    public void TheHardModeTutorialWaitsForAHardModeRunPlaysOnceAndALaterRunHasNone() {
        using (var s = Run(7)) {
            // At progress 7 the run goes back to the Lobby and starts hard mode, whose dialogue is
            // open at once.
            s.Run("press PlayManager.OnPause", "press PlayManager.ToLobby", "press MessageBoxPanel.OnOK", "wait 1", "press LobbyManager.HardModeGameStart", "wait 1");
            Assert.True(DialogueManager.Instance.IsDialogActivate);
            Lobby.TalkThrough(s);
            Assert.True(UI_TutorialGuidePanel.Instance.TutorialPages[4].activeSelf);
            s.Run("tap TutorialGuidePanel/Canvas/Dialog/CloseButton");
            // Closing the hard-mode guide page saves progress 8.
            Assert.Equal(8, SavedProgress);
        }
        using (var s = Run(8)) {
            // At progress 8 a placed piece starts no dialogue and opens no guide.
            s.Run("drag NextCell0 Cell0", "wait 4");
            Assert.False(DialogueManager.Instance.IsDialogActivate);
            Assert.False(GuideOpen);
        }
    }
}
