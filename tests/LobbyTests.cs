/*
 * Drives the Lobby scene through a scripted Session the way a player would, then checks the screen
 * text, the shared singletons and what was saved. The static Lobby helpers do the shared work.
 * Enter passes the title screen, and its optional setup can change GameParameter.Instance between
 * the two taps so the Lobby opens on a later save. PastStory supplies such a save. TalkThrough
 * taps out any dialogue, Logged captures standard error, and Room and Build reach rooms. Every
 * test holds its Session in a using so it is disposed. Tests that check persistence keep DataPath
 * and reopen a new Session on it.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>Ways into the Lobby, as a player goes: Title, two taps; the story's bubbles tapped through.</summary>
public static class Lobby {
    /// <summary>Title → Lobby; setup runs on the save before the Lobby loads (a later point of play).</summary>
    public static Session Enter(Session s = null, Action<GameParameter> setup = null) {
        // A Session built from an earlier DataPath re-enters that save. With null, a fresh Session
        // gives a first-visit save.
        s ??= new Session();
        // Setup runs after this first tap and before the next one, so its changes land before the
        // Lobby loads.
        s.Run("wait 2.2", "tap 0 0");
        // With no setup the save is left as it is, which is why plain Enter() shows the
        // first-visit story.
        setup?.Invoke(GameParameter.Instance);
        // The closing 2.1-second wait means callers get back a loaded Lobby rather than one still
        // in transition.
        s.Run("tap 0 0", "wait 2.1");
        return s;
    }

    /// <summary>A save past the story and the first run's tutorial: the Entrance built, the starting partner chosen.</summary>
    public static void PastStory(GameParameter p) {
        // Progress 8 is the value the later tests treat as past the story. AnEventForItsNumber…
        // checks that it is kept at 8.
        p.scenarioData.progress_number = 8;
        // BuildData is a bitmask where bit i marks room i built (bit 0 is the Entrance, so
        // building it alone gives 1). The |= keeps any bits a caller already set.
        p.playerData.BuildData |= 1;
        // Pet indices here run one below pet IDs, as the tests show: SetPetUsable(pet - 1), and
        // IsOwnPet(19) after buying pet 20. So index 18 makes pet 19 usable, matching
        // SelectedPetID below.
        p.playerData.SetPetUsable(18);
        p.playerData.SelectedPetID = 19;
        // Marking the save as opened now keeps the attendance panel shut. Tests that want it open
        // set lastOpenDate to a past day or to 0.
        p.lastOpenDate = DateTime.Now.ToBinary();
    }

    /// <summary>Taps through the dialogue on screen, closing the new-pet panel where it comes up.</summary>
    public static void TalkThrough(Session s) {
        // The cap of 60 rounds keeps a dialogue that never closes from hanging the test. The loop
        // ends as soon as no active DialogueBox is found.
        for (int i = 0; i < 60 && GameObject.Find("DialogueBox") != null; i++) {
            // Story commands such as [getpet] can open the new-pet panel over the dialogue. It is
            // closed first so the following tap reaches the DialogueBox.
            if (PetAcquisitionPanel.Instance != null && !PetAcquisitionPanel.Instance.pair.IsClosed()) s.Run("tap PetAcquisitionPanel/Canvas/Dialog/CloseButton");
            // A tap during typing only finishes the line, as TheFirstVisit… shows. The 4-second
            // wait before each tap gives the line time first, so each round moves on one line.
            s.Run("wait 4", "tap DialogueBox");
        }
    }

    /// <summary>What the game logged (standard error) while the action ran.</summary>
    public static string Logged(Action action) {
        // Whatever the game writes to Console.Error while the action runs collects here.
        var log = new System.IO.StringWriter();
        var stderr = Console.Error;
        Console.SetError(log);
        // The finally restores the previous writer even when the action throws, so later code
        // never writes into a discarded buffer.
        try { action(); } finally { Console.SetError(stderr); }
        return log.ToString();
    }

    /// <summary>
    /// GameObject.Find only returns active objects, so asking for a room that is missing or
    /// inactive throws a NullReferenceException on GetComponent.
    /// </summary>
    public static DungeonCell Room(int id) => GameObject.Find("Room" + id).GetComponent<DungeonCell>();

    /// <summary>Builds a room from the build list and waits out its construction.</summary>
    public static string Build(Session s, int id) => s.Run("tap BuildListButton", "press BuildingItem" + id + ".OnPurchaseClick", "wait 9.6", "show");
}

/// <summary>
/// Each test enters its own Session, mostly from a first-visit save, and walks the story, building,
/// attendance and dialogue rules of the Lobby.
/// </summary>
public class LobbyTests {
    [Fact]
    public void TheLobbyLoadsTheGameDataInEachLanguage() {
        // The using disposes the Session when the method returns, after every assertion.
        using var s = Lobby.Enter();
        // The key is asked in lower case here and in upper case below, so both spellings must
        // reach the same entry.
        Assert.Contains("Build the Entrance first.", TextDataManager.Instance.GetText("ui_text_locked"));
        GameData.SetLanguage(SystemLanguage.Korean);
        // 가-힣 is the Unicode Hangul syllables range, so one Korean syllable is enough to pass.
        Assert.Matches("[가-힣]", TextDataManager.Instance.GetText("UI_TEXT_LOCKED"));
        GameData.SetLanguage(SystemLanguage.ChineseSimplified);
        Assert.Matches("[\u4e00-\u9fff]", TextDataManager.Instance.GetText("UI_TEXT_LOCKED"));
        // Pet names only follow the new language after this Reload. The Chinese check on petName
        // below depends on it.
        PetDataManager.Instance.Reload();
        var hardModePet = PetDataManager.Instance.GetPetData(40);
        // Pet 40 is not usable on a fresh save.
        Assert.False(hardModePet.IsUsable);
        Assert.Matches("[\u4e00-\u9fff]", hardModePet.petName);
        // Switching back to English leaves later steps reading English text.
        GameData.SetLanguage(SystemLanguage.English);
        var intro = DialogueTextDataManager.Instance.GetEventData("EVENT_LOBBY_INTRO").ContentData;
        // The intro's last block starts with the commands that grant and select pet 19. That is
        // why the first visit ends with SelectedPetID 19.
        Assert.StartsWith("[getpet]19;[setpet]19;", intro[^1].ContentText[0]);
        var entrance = DialogueTextDataManager.Instance.GetEventData("EVENT_BUILD_0").ContentData;
        // Building the Entrance ends its story by adding the entrance_built parameter, which the
        // story-event tests below send by hand.
        Assert.StartsWith("[addparam]entrance_built;", entrance[^1].ContentText[0]);
    }

    [Fact]
    public void AFirstLobbyShowsTheStartingAssetsAndAnEmptyDungeon() {
        using var s = Lobby.Enter();
        // Screen text is formatted with thousands separators, so 5000 coins shows as "5,000".
        var screen = s.Run("show");
        Assert.Contains("scene: Lobby", screen);
        Assert.Contains("MainScreen/Canvas/CoinText: 5,000", screen);
        Assert.Contains("MainScreen/Canvas/DiaText: 50", screen);
        Assert.Contains("MainScreen/Canvas/HighScoreText: 0", screen);
        // On a fresh save none of rooms 0 to 9 is built.
        for (int id = 0; id < 10; id++) Assert.False(Lobby.Room(id).BuildCheck);
        // The partner's animator stays hidden until the Entrance story brings the pet.
        Assert.False(LobbyManager.Instance.PetAnimator.gameObject.activeSelf);
        // The hard-mode portal is hidden until room 4 is built, as TheDarkPortal… shows.
        Assert.False(LobbyManager.Instance.HardModePortal.activeSelf);
    }

    [Fact]
    public void TheFirstVisitPlaysTheStoryThenGuidesToTheEntranceWithTheButtonsLocked() {
        using var s = Lobby.Enter();
        var dialogue = DialogueManager.Instance;
        // On a first visit the story starts by itself as soon as the Lobby loads.
        Assert.True(dialogue.IsDialogActivate);
        Assert.Contains("NameText: Butler Morten", s.Run("show"));
        s.Run("tap DialogueBox");                                  // types the line out
        Assert.Contains("DialogText: Welcome, new Master, to your very own dungeon.", s.Run("show"));
        s.Run("tap DialogueBox");                                  // moves on
        // currentLineIndex counts from 0, so after the first move-on it reads 1.
        Assert.Equal(1, dialogue.currentLineIndex);
        Lobby.TalkThrough(s);
        Assert.False(dialogue.IsDialogActivate);
        Assert.Equal(19, (int)GameParameter.Instance.playerData.SelectedPetID);   // the starting partner
        // After the story, the guide box under BuildListButton points the player at the build
        // list.
        Assert.True(GameObject.Find("BuildListButton").transform.Find("GuideBox").gameObject.activeSelf);
        // GameObject.Find skips inactive objects, so null here means the start button is hidden
        // until the Entrance exists.
        Assert.Null(GameObject.Find("NormalStartButton"));
        Assert.True(GameObject.Find("PetButton").transform.Find("LockImage").gameObject.activeSelf);
        // Locked buttons answer with the same "Build the Entrance first." text that the language
        // test reads.
        Assert.Contains("PopupText: Build the Entrance first.", s.Run("tap ShopButton", "show"));
        s.Run("tap PetButton");
        // A tap on the locked PetButton leaves the pet panel closed.
        Assert.True(PetManagePanel.Instance.pair.IsClosed());
    }

    [Fact]
    public void TheBackKeyLeavesTheStoryGoingOn() {
        using var s = Lobby.Enter();
        // The first tap only types the line out. The back key pressed after it must not end the
        // dialogue.
        s.Run("tap DialogueBox", "key escape");
        Assert.True(DialogueManager.Instance.IsDialogActivate);
        Lobby.TalkThrough(s);
        // The story still finishes normally and leaves the guide showing.
        Assert.True(GameObject.Find("BuildListButton").transform.Find("GuideBox").gameObject.activeSelf);
    }

    [Fact]
    public void BuildingTheEntranceEndsTheGuideBringsThePartnerAndIsKept() {
        string path;
        using (var s = Lobby.Enter()) {
            // The save path is kept so the second block can reopen the same save.
            path = s.DataPath;
            Lobby.TalkThrough(s);
            s.Run("tap BuildListButton", "key escape");
            // The back key closes the build panel, so BuildListButton opens it afresh below.
            Assert.True(BuildingPanel.Instance.pair.IsClosed());
            s.Run("tap BuildListButton");
            Assert.Contains("BuildingItem0/TitleText: Entrance", s.Run("show"));
            Assert.Contains("BuildingItem1/RequireBuilding/RequireBuildingTitleText: Requires : Entrance", s.Run("show"));
            // Room 1 needs the Entrance, so its purchase button is not interactable.
            Assert.False(GameObject.Find("BuildingItem1").GetComponent<BuildingItem>().PurchaseButton.interactable);
            // Calling OnPurchaseClick directly goes around the button, yet still spends nothing:
            // coins stay at 5,000.
            s.Run("press BuildingItem1.OnPurchaseClick");          // without the Entrance: nothing
            Assert.Equal(5000, (int)GameParameter.Instance.playerData.Coin);
            // The Entrance costs 1,000 coins (5,000 → 4,000). One second in, the build animation
            // is still running.
            s.Run("press BuildingItem0.OnPurchaseClick", "wait 1");
            Assert.Equal(GameState.AnimationPlaying, LobbyManager.Instance.gameState);
            Assert.Contains("CoinText: 4,000", s.Run("show"));
            // Only bit 0 is set, so BuildData reads 1.
            Assert.Equal(1, (int)GameParameter.Instance.playerData.BuildData);
            // 1 + 8.6 seconds matches the 9.6-second wait inside Lobby.Build.
            s.Run("wait 8.6");
            Assert.True(Lobby.Room(0).BulidingCell.activeSelf);
            // EVENT_BUILD_0 starts once construction ends.
            Assert.True(DialogueManager.Instance.IsDialogActivate);
            Lobby.TalkThrough(s);
            Assert.True(LobbyManager.Instance.PetAnimator.gameObject.activeSelf);
            // The controller's name follows the Pet_<id> pattern, so the [setpet]19 from the story
            // shows here as Pet_19.
            Assert.Equal("Pet_19", LobbyManager.Instance.PetAnimator.runtimeAnimatorController.name);
            Assert.NotNull(GameObject.Find("NormalStartButton"));
            Assert.False(GameObject.Find("PetButton").transform.Find("LockImage").gameObject.activeSelf);
            // The attendance panel opens after the story and must be closed before PetButton, now
            // unlocked, can be tapped.
            Assert.Contains("PetManagePanel/Canvas/Dialog/CurrentPetNameText: Slime Baby", s.Run("tap AttendanceCheckPanel/Canvas/Dialog/CloseButton", "tap PetButton", "show"));
            // entrance_built moves progress to 2.
            Assert.Equal(2, GameParameter.Instance.scenarioData.progress_number);
        }
        // The same save reopened: the Entrance is kept, no story plays, and attendance has already
        // run today.
        using (var again = Lobby.Enter(new Session(path))) {
            Assert.True(Lobby.Room(0).BuildCheck);
            Assert.False(DialogueManager.Instance.IsDialogActivate);
            Assert.NotNull(GameObject.Find("NormalStartButton"));
            Assert.True(AttendanceCheckPanel(again).IsClosed(), "attendance opens once a day");
        }
    }

    /// <summary>
    /// FindObjectOfType returns the first active AttendanceCheckPanel. Its UI_CanvasCameraPair
    /// tells whether the panel is open.
    /// </summary>
    static UI_CanvasCameraPair AttendanceCheckPanel(Session s) => UnityEngine.Object.FindObjectOfType<AttendanceCheckPanel>().GetComponent<UI_CanvasCameraPair>();

    [Fact]
    public void ABuiltRoomShowsItsExplanationAndReplaysItsStory() {
        // The PastStory save already has the Entrance, so room 1 can be built.
        using var s = Lobby.Enter(setup: Lobby.PastStory);
        Lobby.Build(s, 1);
        Assert.True(DialogueManager.Instance.IsDialogActivate);
        // The lookup key is upper case, but the stored EventID is lower case.
        Assert.Equal("event_build_1", DialogueTextDataManager.Instance.GetEventData("EVENT_BUILD_1").EventID);
        Lobby.TalkThrough(s);
        // The 5-second wait lets the Lobby settle before Room1 is tapped, which opens its
        // explanation.
        var screen = s.Run("wait 5", "tap Room1", "show");
        Assert.Contains("ExplainPanel/Canvas/Dialog/ExplainText: Combos (Good, Great, Wow) give more bonus coins.", screen);
        // ReplayButton on the explanation starts the room's story again.
        s.Run("tap ReplayButton", "wait 4");
        Assert.True(DialogueManager.Instance.IsDialogActivate);
        Lobby.TalkThrough(s);
        s.Run("tap ExplainPanel/Canvas/Dialog/CloseButton", "wait 5");
        // While gameState is AnimationPlaying, a room tap is ignored, so no explanation appears.
        LobbyManager.Instance.gameState = GameState.AnimationPlaying;
        Assert.DoesNotContain("ExplainText", s.Run("tap Room1", "show"));
    }

    [Fact]
    public void AReplayedEntranceStoryLeavesTheChosenPartner() {
        string path;
        // Indices 18 and 19 make pets 19 and 20 both usable, so the player can switch partner.
        using (var s = Lobby.Enter(setup: p => { Lobby.PastStory(p); p.playerData.SetPetUsable(19); })) {
            path = s.DataPath;
            // Farm Hen is pet 20.
            PetManagePanel.Instance.OnSelectPet(PetDataManager.Instance.GetPetData(20));   // Farm Hen
            // The Entrance story ends with [getpet]19;[setpet]19, so replaying it would try to
            // reselect pet 19.
            s.Run("tap Room0", "tap ReplayButton", "wait 4");
            Assert.Contains("DialogText: O", s.Run("show"));
            // Pet 19 is already owned, so the replay opens no new-pet panel.
            Assert.True(PetAcquisitionPanel.Instance.pair.IsClosed());
            Lobby.TalkThrough(s);
        }
        // After reopening, the replay has not overwritten the chosen partner, which is still 20.
        using (Lobby.Enter(new Session(path))) Assert.Equal(20, (int)GameParameter.Instance.playerData.SelectedPetID);
    }

    [Fact]
    public void AttendanceStampsEachDayOnceAndStartsOverAfterTheSeventh() {
        string path;
        // The last visit was yesterday and day 2 was reached, so today is day 3 and the panel
        // opens.
        using (var s = Lobby.Enter(setup: p => { Lobby.PastStory(p); p.lastOpenDate = DateTime.Now.AddDays(-1).ToBinary(); p.AttendanceProccessDay = 2; })) {
            path = s.DataPath;
            Assert.False(AttendanceCheckPanel(s).IsClosed());
            // The stamps appear after this wait.
            s.Run("wait 2.1");
            var items = UnityEngine.Object.FindObjectOfType<AttendanceCheckPanel>().rewardItems.transform;
            Assert.True(items.GetChild(1).Find("Stamp").gameObject.activeSelf);
            Assert.True(items.GetChild(2).Find("Stamp").gameObject.activeSelf);
            Assert.False(items.GetChild(3).Find("Stamp").gameObject.activeSelf);
            // The PastStory save keeps the starting 50 diamonds, so 55 means the day-3 reward
            // added 5.
            Assert.Equal(55, (int)GameParameter.Instance.playerData.Diamond);
        }
        using (var s = Lobby.Enter(new Session(path))) {
            // Reopening on the same day does not show the panel again, and the day stays at 3.
            Assert.True(AttendanceCheckPanel(s).IsClosed());
            Assert.Equal(3, (int)GameParameter.Instance.AttendanceProccessDay);
        }
        // After day 7 the count wraps around. With lastOpenDate 0 the panel is due, so day 1 is
        // stamped.
        using (var s = Lobby.Enter(setup: p => { Lobby.PastStory(p); p.lastOpenDate = 0; p.AttendanceProccessDay = 7; })) {
            Assert.Equal(1, (int)GameParameter.Instance.AttendanceProccessDay);
            // Day 1's reward is coins: 5,000 + 500 = 5,500.
            Assert.Equal(5500, (int)GameParameter.Instance.playerData.Coin);
        }
    }

    [Fact]
    public void TheDarkPortalOpensHardModeAndTheStartButtonsLoadTheGame() {
        using (var s = Lobby.Enter(setup: Lobby.PastStory)) {
            // Before the portal exists, pressing HardModeGameStart finds no active button wired to
            // it. The Session reports this in its returned text.
            Assert.Contains("no active button wired to LobbyManager.HardModeGameStart", s.Run("press LobbyManager.HardModeGameStart"));
            // Bits 1 and 2 mark rooms 1 and 2 as built, and the 20,000 coins cover room 4.
            GameParameter.Instance.playerData.BuildData |= 0b110;
            GameParameter.Instance.playerData.Coin = 20000;
            Lobby.Build(s, 4);
            Lobby.TalkThrough(s);
            // Building room 4 and finishing its story shows the hard-mode portal.
            Assert.True(LobbyManager.Instance.HardModePortal.activeSelf);
            Assert.Contains("ExplainPanel/Canvas/Dialog/TextWithImagePanel/ImageText: ", s.Run("tap HardModeIcon", "show"));
            s.Run("press LobbyManager.HardModeGameStart", "wait 0.1");
            // Starting hard mode sets HardModeStarted and loads the Game scene.
            Assert.True(GameParameter.Instance.HardModeStarted);
            Assert.Equal("Game", SceneManager.GetActiveScene().name);
        }
        // A save that still has HardModeStarted set from before.
        using (var s = Lobby.Enter(setup: p => { Lobby.PastStory(p); p.HardModeStarted = true; })) {
            s.Run("press LobbyManager.GameStart", "wait 0.1");
            // A normal start clears the leftover flag before loading Game.
            Assert.False(GameParameter.Instance.HardModeStarted);
            Assert.Equal("Game", SceneManager.GetActiveScene().name);
        }
    }

    [Fact]
    public void ARoomWithoutAStoryStillEndsItsBuildAndTheBossRoomGrantsItsPet() {
        // 0b111111111 marks rooms 0 to 8 as built, and the coin and diamond balances cover what
        // follows.
        using var s = Lobby.Enter(setup: p => { Lobby.PastStory(p); p.playerData.BuildData = 0b111111111; p.playerData.Coin = 100000; p.playerData.Diamond = 200; });
        // Clearing bit 3 leaves 0b111110111, so room 3 is the one to build.
        GameParameter.Instance.playerData.BuildData &= ~(1 << 3);
        // With lastOpenDate 0, attendance is due as soon as the build finishes.
        GameParameter.Instance.lastOpenDate = 0;
        Lobby.Build(s, 3);                                     // the Gem Mine has no story
        // Room 3 has no story, yet attendance still opens, which shows the build ran to its end.
        Assert.False(AttendanceCheckPanel(s).IsClosed());
        s.Run("tap AttendanceCheckPanel/Canvas/Dialog/CloseButton", "tap BuildListButton");
        // Room 9 stays locked while the pets are missing.
        Assert.False(GameObject.Find("BuildingItem9").GetComponent<BuildingItem>().PurchaseButton.interactable);
        // Using the index rule, pets 19 to 36 go in as indices 18 to 35.
        for (int pet = 19; pet <= 36; pet++) GameParameter.Instance.playerData.SetPetUsable(pet - 1);
        // The build list is closed and reopened so it picks up the new pets.
        s.Run("key escape", "tap BuildListButton");
        Lobby.Build(s, 9);
        Lobby.TalkThrough(s);
        // Room 9's story grants the pet at index 38.
        Assert.True(GameParameter.Instance.playerData.IsOwnPet(38));
        Assert.Contains("PetNameText: Abyss Guardian", s.Run("show"));
    }

    [Fact]
    public void StoryEventsWaitForTheirParameterAndAnUnclosedTagEnds() {
        // At progress 1 the Entrance has not been built yet.
        using var s = Lobby.Enter(setup: p => { Lobby.PastStory(p); p.scenarioData.progress_number = 1; });
        // The first-start event is not shown before its parameter arrives.
        Assert.Null(GameObject.Find("FirstStartEvent"));
        // The tag has no closing ';'. It still runs because the line ends.
        DialogueManager.Instance.RunScriptCode("[addparam]entrance_built");
        s.Run("wait 0.1");
        // The event object appears a frame later and moves progress to 2.
        Assert.NotNull(GameObject.Find("FirstStartEvent"));
        Assert.Equal(2, GameParameter.Instance.scenarioData.progress_number);
        var progressor = UnityEngine.Object.FindObjectOfType<GameStartEventProgressor>();
        progressor.OnClick();                                  // the start button ends the step
        GameParameter.Instance.scenarioData.progress_number = 1;
        progressor.OnClick();                                  // a later click ends nothing again
        // Only the first click saves. The later click with progress set back to 1 leaves the
        // stored 2 unchanged.
        Assert.Equal(2, CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt(ScenraioProcessData.SaveProgressNumberName, 0));
    }

    [Fact]
    public void AnEventForItsNumberAndOverRunsOnceAndKeepsTheProgress() {
        using var s = Lobby.Enter(setup: Lobby.PastStory);
        // RequiredOver lets event 1 run at a progress number equal to or above its own. Here that
        // is 8, from PastStory.
        GameEventManager.Instance.eventDataList[1].RequiredOver = true;
        DialogueManager.Instance.RunScriptCode("[addparam]entrance_built;");
        // Running the event leaves progress at 8 instead of resetting it.
        Assert.Equal(8, GameParameter.Instance.scenarioData.progress_number);
        var progressor = UnityEngine.Object.FindObjectOfType<GameStartEventProgressor>();
        progressor.OnClick();                                  // ends the event, which does not start again
        GameParameter.Instance.scenarioData.progress_number = 5;
        progressor.OnClick();
        // The second click saves nothing, so the stored value stays 8 rather than the 5 set in
        // memory.
        Assert.Equal(8, CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt(ScenraioProcessData.SaveProgressNumberName, 0));
    }

    [Fact]
    public void ALinesCommandsAreTakenOutAndATapMovesOneStepAtATime() {
        using var s = Lobby.Enter(setup: Lobby.PastStory);
        var dialogue = DialogueManager.Instance;
        // The dialogue's pair is registered with UIController before a dialogue is started by
        // hand.
        UIController.Instance.AddUI(dialogue.pair);
        // The first line holds only a command, so it shows nothing and is passed over.
        dialogue.StartDialogue(new[] { "[enableobject]Nothing;", "A line of commands alone is passed over.", "End." });
        s.Run("tap DialogueBox", "tap DialogueBox");           // passes the empty line, then types the next one out
        Assert.Equal(1, dialogue.currentLineIndex);
        Lobby.TalkThrough(s);
        dialogue.StartDialogue(new[] { "[wait]After a wait.[enableobject]Nothing", "End." });   // a tag without its ';'
        s.Run("wait 1", "tap DialogueBox", "wait 3");          // a tap in the wait shows the first line
        // The tapped line shows without the trailing, unclosed tag, and the index stays at 0.
        Assert.Equal((0, "After a wait."), (dialogue.currentLineIndex, dialogue.CurrentDialogBox.dialogText.text));
    }
}

/// <summary>
/// Every test here starts from a PastStory save, so all the Lobby buttons are unlocked.
/// </summary>
public class LobbyScreenTests {
    /// <summary>
    /// more runs after PastStory, so it can override any value PastStory sets.
    /// </summary>
    static Session Enter(Action<GameParameter> more = null) => Lobby.Enter(setup: p => { Lobby.PastStory(p); more?.Invoke(p); });
    /// <summary>
    /// Each read goes to the live playerData, so a value changed by a screen is seen at once.
    /// </summary>
    static PlayerData Player => GameParameter.Instance.playerData;

    [Fact]
    public void TheShopGrantsAdGemsTradesGemsAndAsksTheStoreWhichRefuses() {
        using var s = Enter();
        s.Run("tap ShopButton", "wait 1.1");
        // Each of three ads gives 5 diamonds: 50 → 65.
        for (int ad = 0; ad < 3; ad++) s.Run("press ShopItem_AD_GEM.OnPurchaseButtonClick", "tap ExplainPanel/Canvas/Dialog/CloseButton");
        Assert.Equal(65, (int)Player.Diamond);
        // A fourth ad is refused and the balance stays the same.
        Assert.Contains("AdErrorText: No more ads right now.", s.Run("press ShopItem_AD_GEM.OnPurchaseButtonClick", "show"));
        Assert.Equal(65, (int)Player.Diamond);
        s.Run("press ShopItem_GOLD.OnPurchaseButtonClick");
        // The gold trade costs 10 diamonds for 1,000 coins: 65 → 55 diamonds and 5,000 → 6,000
        // coins.
        Assert.Equal((55, 6000), ((int)Player.Diamond, (int)Player.Coin));
        Player.Diamond = 9;
        s.Run("press ShopItem_GOLD.OnPurchaseButtonClick");
        // With only 9 diamonds the trade does nothing.
        Assert.Equal((9, 6000), ((int)Player.Diamond, (int)Player.Coin));
        // While StandInStore.Paid is false, store purchases fail with a popup and grant nothing.
        Assert.Contains("PopupText: Purchase failed. Please try again later.", s.Run("press ShopItem_GEM1.OnPurchaseButtonClick", "wait 0.1", "show"));
        Assert.Equal(9, (int)Player.Diamond);
        UnityEngine.Purchasing.StandInStore.Paid = true;
        try {
            s.Run("press ShopItem_GEM2.OnPurchaseButtonClick", "wait 0.1", "tap ExplainPanel/Canvas/Dialog/CloseButton", "press ShopItem_NOADS.OnPurchaseButtonClick", "wait 0.1");
        } finally { UnityEngine.Purchasing.StandInStore.Paid = false; }
        // GEM2 adds 500 diamonds: 9 → 509.
        Assert.Equal(509, (int)Player.Diamond);
        // The no-ads purchase is saved under NoADPurchasedKey, and its item shows as purchased.
        Assert.True(CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetBool(GameParameter.NoADPurchasedKey, false));
        Assert.True(GameObject.Find("ShopItem_NOADS").transform.Find("PurchasedItemPanel").gameObject.activeSelf);
    }

    [Fact]
    public void ThePetShopSellsPetsThePlayerCanPayFor() {
        string path;
        using (var s = Enter()) {
            path = s.DataPath;
            s.Run("tap ShopButton", "press ShopPanel.ShowPetPanel");
            var items = UnityEngine.Object.FindObjectOfType<ShopPanel>().PetGridList.GetComponentsInChildren<PetItem>();
            // Intruder pets and pet 19, which is already owned, are not for sale.
            Assert.DoesNotContain(items, i => i.data.IsIntruder || i.data.petID == 19);
            var hen = Array.Find(items, i => i.data.petID == 20);
            var dragon = Array.Find(items, i => i.data.petID == 36);
            // The dragon costs 30,000 coins and the player has 5,000, so index 35 stays unowned.
            dragon.OnPurchasePet();                            // 30,000 coins: too dear
            Assert.False(Player.IsOwnPet(35));
            hen.PetImage.GetComponent<Button>().onClick.Invoke();   // a tap on the pet's picture
            // A tap on the pet's picture opens its explanation.
            Assert.Contains("ExplainPanel/Canvas/Dialog/TextWithImagePanel/ImageText: ", s.Run("show"));
            s.Run("tap ExplainPanel/Canvas/Dialog/CloseButton");
            hen.PurchaseButton.onClick.Invoke();
            s.Run("wait 1");
            Assert.True(Player.IsOwnPet(19));
            // The hen costs 1,000 coins (5,000 → 4,000) and is owned at index 19.
            Assert.Equal(4000, (int)Player.Coin);
            var screen = s.Run("show");
            Assert.Contains("PetAcquisitionPanel/Canvas/Dialog/PetNameText: Farm Hen", screen);
            Assert.Contains("MainScreen/Canvas/CoinText: 4,000", screen);
            // A bought pet's item is hidden from the shop.
            Assert.False(hen.gameObject.activeSelf);
            // The rating panel opens after the purchase.
            Assert.False(UnityEngine.Object.FindObjectOfType<RatingUsPanel>().GetComponent<UI_CanvasCameraPair>().IsClosed());
            // With room 6 built, intruder pets join the shop list.
            Player.BuildData |= 1 << 6;
            s.Run("key escape", "key escape", "key escape", "tap ShopButton");
            Assert.Contains(UnityEngine.Object.FindObjectOfType<ShopPanel>().PetGridList.GetComponentsInChildren<PetItem>(), i => i.data.IsIntruder);
        }
        // The purchase is kept after reopening the save.
        using (var again = Lobby.Enter(new Session(path))) Assert.True(Player.IsOwnPet(19));
    }

    [Fact]
    public void ManagingPetsListsOwnedOnesAndChoosesThePartner() {
        using var s = Enter(p => p.playerData.SetPetUsable(19));
        s.Run("tap PetButton");
        var panel = PetManagePanel.Instance;
        var shown = panel.PetGridList.GetComponentsInChildren<PetItem>();
        // Owned pets are listed in ID order. The partner, 19, is first.
        Assert.Equal(new[] { 19, 20 }, Array.ConvertAll(shown, i => i.data.petID));
        Assert.Equal("Partner", shown[0].SelectText.text);
        Assert.Equal("Choose", shown[1].SelectText.text);
        // On this panel, PurchaseButton chooses the partner.
        shown[1].PurchaseButton.onClick.Invoke();
        Assert.Equal(20, (int)Player.SelectedPetID);
        // The choice is saved under CurrentPetIDName, and the Lobby animator follows it.
        Assert.Equal(20, CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt(GameParameter.CurrentPetIDName, 0));
        Assert.Equal("Pet_20", LobbyManager.Instance.PetAnimator.runtimeAnimatorController.name);
        Assert.Equal(("Choose", "Partner"), (shown[0].SelectText.text, shown[1].SelectText.text));
        Player.SetPetUsable(20);
        // Index 20 is pet 21. Show without a pet set still refreshes the list, which now holds
        // three.
        PetAcquisitionPanel.Instance.Show();                   // with no pet set: the list still refreshes
        Assert.Equal(3, panel.PetGridList.GetComponentsInChildren<PetItem>().Length);
        s.Run("tap MonsterSideFilter");
        // None of the three owned pets passes the monster-side filter, so the list is empty and
        // "No pet" shows.
        Assert.Empty(panel.PetGridList.GetComponentsInChildren<PetItem>());
        Assert.Contains("PetManagePanel/Canvas/Dialog/NoPetText: No pet", s.Run("show"));
    }

    [Fact]
    public void SettingsMuteSwitchLanguageRedeemCouponsAndSaveToTheCloud() {
        using var s = Enter();
        try {
            Assert.Equal(0.5f, AudioManager.Instance.SFXAudio.volume);        // the stored effects level, 5 of 10
            // Mutes both music and effects, and the dialogue's talk sound follows the effects
            // setting.
            s.Run("press SettingPanel.Show", "press SettingPanel.OnBGMClick", "press SettingPanel.OnEffectClick");
            Assert.Equal(0f, AudioManager.Instance.BGMAudio.volume);
            Assert.Equal(0f, DialogueManager.Instance.talkSoundFX.volume);
            // The music mute is saved as 1.
            Assert.Equal(1, CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt(GameParameter.BGMMuteName, 0));
            s.Run("press SettingPanel.OnBGMClick", "press SettingPanel.OnEffectClick");
            // Unmuting restores the stored level of 0.5.
            Assert.Equal(0.5f, AudioManager.Instance.BGMAudio.volume);
            Assert.Equal(0.5f, DialogueManager.Instance.talkSoundFX.volume);

            s.Run("press CouponPanel.SetActive", "type CouponInput NOSUCHCODE", "press CouponPanel.CheckCoupon");
            Assert.Contains("PopupText: 사용 할 수 없는 코드입니다.", s.Run("show"));
            s.Run("type CouponInput HEXDUNGEON", "press CouponPanel.CheckCoupon");
            // The code gives 1,000 coins and 10 diamonds: (5,000, 50) → (6,000, 60).
            Assert.Equal((6000, 60), ((int)Player.Coin, (int)Player.Diamond));
            s.Run("press CouponPanel.SetActive", "type CouponInput HEXDUNGEON", "press CouponPanel.CheckCoupon");
            Assert.Contains("PopupText: 이미 사용된 코드입니다.", s.Run("show"));
            // A used code is refused and grants nothing again.
            Assert.Equal(6000, (int)Player.Coin);

            Assert.Contains("LoadingText: Success!", s.Run("press SettingPanel.OnCloudSaveClick", "wait 0.5", "show"));
            Player.Coin = 1;
            s.Run("press LoadingPanel.SetActive", "press SettingPanel.OnCloudLoadClick", "wait 0.5");
            // The cloud load restores the 6,000 coins saved before the balance was changed to 1.
            Assert.Equal(6000, (int)Player.Coin);
            Assert.Contains("PopupText: RESTORE FAIL!", s.Run("press SettingPanel.Show", "press SettingPanel.RestoreClick", "wait 0.1", "show"));

            s.Run("press MenuNavigationBarController.AddUI", "press SettingPanel.OnLanguageClick 23", "wait 0.1");
            Assert.Contains("BuildingItem0/TitleText: 입구", s.Run("tap BuildListButton", "show"));
        } finally { GameData.SetLanguage(SystemLanguage.English); }
    }

    [Fact]
    public void ThePlayerSignsInAndTheServicesScreensAndReportsAreLogged() {
        // The whole session runs inside Logged, so its disposal is captured too.
        var log = Lobby.Logged(() => {
            // BuildData 0 makes the Entrance buildable again.
            using var s = Enter(p => p.playerData.BuildData = 0);
            Assert.True(Social.localUser.authenticated);
            s.Run("press UI_RankAndAchievement.OnLeaderboardShow", "press UI_RankAndAchievement.OnAchievementShow");
            Lobby.Build(s, 0);
        });
        Assert.Contains("Social.ShowLeaderboardUI", log);
        Assert.Contains("Social.ShowAchievementsUI", log);
        // Building the Entrance reports its achievement at 100.
        Assert.Contains("Social.ReportProgress " + GPGSIds.achievement_welcome_to_the_dungeon + " 100", log);
    }

    [Fact]
    public void CreditsRatingAndTheBackKeyCloseTheirScreensAndTheExitPanelQuits() {
        using var s = Enter();
        // The credits appear after their 1.1-second opening.
        Assert.Contains("CreditText: Hex Dungeon", s.Run("press SettingPanel.Show", "press CreditPanel.Show", "wait 1.1", "show"));
        Assert.DoesNotContain("CreditText", s.Run("press CreditPanel.Close", "wait 0.5", "show"));
        s.Run("key escape");
        // The back key closes the settings.
        Assert.True(UnityEngine.Object.FindObjectOfType<SettingPanel>().pair.IsClosed());
        RatingUsPanel.Instance.Show();
        // OnOK opens the store page, and that appears only in the log.
        Assert.Contains("OpenURL market://", Lobby.Logged(() => s.Run("press RatingUsPanel.OnOK")));
        RatingUsPanel.Instance.Show();
        s.Run("press RatingUsPanel.OnNo");
        // Declining still sets UserDoRating.
        Assert.True(GameParameter.Instance.UserDoRating);
        Assert.True(RatingUsPanel.Instance.GetComponent<UI_CanvasCameraPair>().IsClosed());
        s.Run("key escape");
        // The back key with no panel open brings up the exit panel.
        Assert.False(UnityEngine.Object.FindObjectOfType<ExitPanel>().GetComponent<UI_CanvasCameraPair>().IsClosed());
        s.Run("press ExitPanel.OnExitGame");
        // The exit only sets Engine.QuitRequested, so the test process keeps running.
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void BackClosesTheCreditsOverTheSettingsBeforeTheSettings() {
        using var s = Enter();
        var settings = UnityEngine.Object.FindObjectOfType<SettingPanel>().pair;
        Assert.Contains("CreditText", s.Run("press SettingPanel.Show", "press CreditPanel.Show", "key escape", "wait 0.5", "show"));   // held for a second
        // After 1.1 seconds in total, the back key closes the credits and leaves the settings
        // open.
        Assert.DoesNotContain("CreditText", s.Run("wait 0.6", "key escape", "wait 0.5", "show"));
        Assert.False(settings.IsClosed());
        s.Run("key escape");
        // The next back key closes the settings.
        Assert.True(settings.IsClosed());
        s.Run("press SettingPanel.Show");
        UIController.Instance.CloseAllUI();                    // the main screen stays hidden
        Assert.True(settings.IsClosed());
        // After CloseAllUI the main screen does not come back.
        Assert.DoesNotContain("MainScreen/Canvas", s.Run("show"));
    }

    [Fact]
    public void TheAdButtonAddsItsGemsAndSavesThem() {
        using var s = Enter();
        s.Run("wait 1.1", "tap ADWatchButton");
        // The ad button gives 7 diamonds (50 → 57) and saves them under DiaDataName.
        Assert.Equal(57, (int)Player.Diamond);
        Assert.Equal(57, CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt(GameParameter.DiaDataName, 0));
        // The new count shows on screen after a short delay.
        Assert.Contains("MainScreen/Canvas/DiaText: 57", s.Run("wait 0.6", "show"));
    }
}

public class TutorialSceneTests {
    [Fact]
    public void TheSettingsOpenTheTutorialWhoseExitBoxLeadsBackToTheLobby() {
        using var s = Lobby.Enter(setup: Lobby.PastStory);
        Assert.Contains("scene: Tutorial", s.Run("press SettingPanel.Show", "press SettingPanel.OnTutorialClick", "wait 0.1", "show"));
        // The Tutorial scene plays the "Event" music clip.
        Assert.Equal("Event", AudioManager.Instance.BGMAudio.clip.name);
        // The close button asks for confirmation first.
        Assert.Contains("ContentText: Leave the tutorial?", s.Run("press TutorialManager.OnCloseButtonClick", "show"));
        Assert.DoesNotContain("ContentText", s.Run("key escape", "show"));
        // The back key toggles the confirmation: the first press hides it and the second shows it
        // again.
        Assert.Contains("ContentText", s.Run("key escape", "show"));
        // Confirming the exit returns to the Lobby.
        Assert.Contains("scene: Lobby", s.Run("press TutorialManager.OnExitTutorial", "wait 0.1", "show"));
    }

    [Fact]
    public void TheStorysTutorialLeadsOnIntoARun() {
        using var s = Lobby.Enter(setup: Lobby.PastStory);
        // The story command [tutorialstart] sets StartGameWithTutorial and loads the Tutorial
        // scene.
        DialogueManager.Instance.RunScriptCode("[tutorialstart]");
        s.Run("wait 0.1");
        Assert.True(GameParameter.Instance.StartGameWithTutorial);
        Assert.Contains("scene: Tutorial", s.Run("show"));
        // Leaving this tutorial goes on into a run and clears the flag.
        Assert.Contains("scene: Game", s.Run("press TutorialManager.OnCloseButtonClick", "press TutorialManager.OnExitTutorial", "wait 0.1", "show"));
        Assert.False(GameParameter.Instance.StartGameWithTutorial);
    }
}
