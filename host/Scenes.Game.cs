/*
 * Builds the whole Game scene in code, in order: the camera and data, then the hex board, the next
 * piece and the HUD, then PlayManager and the managers it holds, then the panels and the tutorial
 * last. Buttons get persistent listeners that name a target and a method, and GameHost's press
 * command matches those same names. Parts fills each leaf field that is still unset with a child
 * named after that field. Fields set by hand therefore survive it, and fields it creates can only
 * be read after it has run. Templates built by Prefab and Piece sit under the Prefabs object,
 * which Game creates first.
 */
using System;
using System.Linq;
using System.Reflection;
using Com.LuisPedroFonseca.ProCamera2D;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The Game scene: the hex board of 19 cells, the next piece and its drag, the intruder and the summoned
/// monsters, the partner pet, the HUD with its skill buttons, the effect pools and the panels.
/// </summary>
public static partial class Scenes {
    /// <summary>
    /// This is the vertical distance between hex row centres when cells are one unit apart, about
    /// 0.866; a neighbour up and to the right then sits at (0.5, 0.866), exactly one unit away.
    /// </summary>
    static readonly float RowHeight = Mathf.Sqrt(3f) / 2f;

    /// <summary>
    /// Parent of every template, assigned at the very start of Game, so Prefab and Piece must not
    /// run before it.
    /// </summary>
    static Transform prefabs;

    static void Game() {
        prefabs = Obj("Prefabs", null, false).transform;
        var camera = Obj("Main Camera", null, true, typeof(Camera), typeof(ProCamera2DShake), typeof(GameCamera));
        camera.tag = "MainCamera";
        // At z -10 the camera stands in front of the sprites, which stay at z 0.
        camera.transform.position = new Vector3(0, 0, -10);
        Add<EventSystem>("EventSystem");

        var sprites = DataManagers();
        // Eight cell sprites, Cell0 to Cell7, and seven piece characters numbered 1 to 7.
        sprites.CellSpritedata = Enumerable.Range(0, 8).Select(i => new Sprite { name = "Cell" + i }).ToArray();
        sprites.CellCharacters = Enumerable.Range(1, 7).Select(Piece).ToArray();

        // The cells, the next piece and the HUD start before PlayManager, as the script execution order had it.
        var cells = Board();
        var next = NextPiece(cells);
        // Hud shares the next piece's rotate circle, so NextPiece must run before it.
        var ui = Hud(camera.GetComponent<Camera>(), next);
        // The HUD's paired canvas holds every screen-space part built below: the player's HP, the
        // mana gauge, the intruder bar and the panels.
        var canvas = ui.GetComponent<UI_CanvasCameraPair>().PairCanvas.transform;
        (camera.GetComponent<GameCamera>().canvas, camera.GetComponent<GameCamera>().cam) = (canvas.GetComponent<Canvas>(), camera.GetComponent<Camera>());

        var play = Add<PlayManager>("PlayManager");
        play.Cells = cells;
        // Parts runs after Cells is set, so it keeps that field and adds only the leaf parts that
        // are still missing.
        Parts(play, play.transform);
        var skills = new[] { "UseManaPotion", "UseItemDestoyer", "UseItemChangeCurrent", "UseItemUndo", "UseItemUpgrader" };
        // Method names pair with SkillButtons by index, in the HUD's order Potion, Fireball,
        // Change, Undo, Upgrader, so button 1 (Fireball) calls UseItemDestoyer; reordering either
        // list rewires the buttons.
        for (int i = 0; i < skills.Length; i++) ui.SkillButtons[i].GetComponent<Button>().onClick.AddPersistentListener(play, skills[i]);
        ui.PauseButton.onClick.AddPersistentListener(play, "OnPause");

        var player = Add<PlayerController>("PlayerController");
        // The player's leaf parts go under a PlayerHP object on the HUD canvas.
        Parts(player, Obj("PlayerHP", canvas).transform);
        play.player = player;
        var mana = Add<ManaSystem>("ManaSystem");
        mana.ManaGageImage = Add<Image>("ManaGage", canvas);
        // Registered so that show prints the mana fill as a percentage.
        GameHost.Gauge(mana.ManaGageImage);

        play.intruder = Intruders(canvas);
        play.pet = Partner(cells);
        play.bossSkillManager = BossSkills(canvas);
        Guards();

        var combo = play.comboManager = Add<ComboManager>("ComboManager");
        // Builds a text template with a fixed word and returns its object, which is what the combo
        // fields hold.
        GameObject Word(string name, string word) { var text = Prefab<Text>(name); text.text = word; return text.gameObject; }
        (combo.GoodText, combo.GreateText, combo.WowText) = (Word("GoodText", "GOOD!"), Word("GreatText", "GREAT!"), Word("WowText", "WOW!"));
        // The bonus panel starts inactive, and Parts places the combo's leaf parts under it.
        combo.BonusPanel = (RectTransform)Obj("BonusPanel", canvas, false, typeof(RectTransform)).transform;
        Parts(combo, combo.BonusPanel);

        play.fireBallManager = Add<FireBallManager>("FireBallManager");
        play.fireBallManager.FireBallPrefab = Prefab<ProjectileScript>("FireBall", typeof(Rigidbody2D)).gameObject;
        Parts(play.fireBallManager, play.fireBallManager.transform);
        // spawnPosition is only written after Parts has had the chance to create it as a child;
        // moving these two lines above Parts would touch an unset field.
        play.fireBallManager.spawnPosition.position = new Vector3(-2, 3.5f);
        play.fireBallManager.speed = 100;

        var upgrades = Add<UpgradeDataManager>("UpgradeDataManager");
        upgrades.buildingBonus = new[] { 0, 0, 5, 20, 50 };
        var items = Add<RandomItemCellCreator>("RandomItemCellCreator");
        items.BlueDiamondItemPrefab = GemItem("BlueDiamondItem", 1);
        items.RedDiamondItemPrefab = GemItem("RedDiamondItem", 3);
        items.ItemChance = new[] { 80f, 20f };
        items.createChance = 0.05f;
        // The item creator's remaining leaf parts are added only after both gem templates are set,
        // so Parts leaves those two fields alone.
        Parts(items, items.transform);

        Add<ObjectPool>("ObjectPool");
        play.effectCellPool = Add<EffectCellPool>("EffectCellPool");
        play.effectCellPool.targetPrefab = Prefab<EffectCell>("EffectCell");
        // Parts is applied to the templates themselves, so every copy carries the same children.
        Parts(play.effectCellPool.targetPrefab, play.effectCellPool.targetPrefab.transform);
        play.clearEffectPool = Add<ClearEffectPool>("ClearEffectPool");
        play.clearEffectPool.targetPrefab = Prefab<ClearEffect>("ClearEffect");
        play.clearEffectPool.targetPrefab.ClearSFX = SFXType.ACTION_CELL_CLEARED;
        Parts(play.clearEffectPool.targetPrefab, play.clearEffectPool.targetPrefab.transform);

        // The close buttons come back unwired because UIController is only created on the next
        // line; CloseUI is attached to them once it exists.
        var closes = Panels(ui, play);
        var controller = Add<UIController>("UIController");
        controller.MainGameUI = ui.gameObject;
        foreach (var close in closes) close.onClick.AddPersistentListener(controller, "CloseUI");
        FirstRunTutorial(ui, canvas);
    }

    // ---- the first run's tutorial ----

    /// <summary>The tutorial's events, in child order at the progress numbers after the Lobby's story (2 and
    /// 3 there): each waits for its moment, plays its dialogue and opens its page of the guide panel.</summary>
    static void FirstRunTutorial(GameUI ui, Transform canvas) {
        var guide = Screen<UI_TutorialGuidePanel>("TutorialGuidePanel", "TutorialGuidePanel");
        guide.TitleText = Label("TitleText", Dialog(guide), "");
        guide.DescriptionText = Label("DescriptionText", Dialog(guide), "");
        // Five guide pages, images under the guide's dialog, with title and description ids
        // UI_TUTORIAL_TITLE_0 to _4 and UI_TUTORIAL_DESC_0 to _4 matched by index.
        guide.TutorialPages = Enumerable.Range(0, 5).Select(i => Obj("Page" + i, Dialog(guide), true, typeof(Image))).ToArray();
        guide.TutorialTitleTextID = Enumerable.Range(0, 5).Select(i => "UI_TUTORIAL_TITLE_" + i).ToArray();
        guide.TutorialDescTextID = Enumerable.Range(0, 5).Select(i => "UI_TUTORIAL_DESC_" + i).ToArray();
        // Each page button's listener carries its page index, so press can tell the five apart by
        // argument.
        for (int i = 0; i < 5; i++) Button("PageButton" + i, Dialog(guide), guide, "Show", i);
        Button("CloseButton", Dialog(guide), UIController(), "CloseUI");
        // Page 3 holds the skill descriptions: five buttons passing 0 to 4 to OnButtonClick, five
        // description panels and five description ids, all matched by the same index.
        var skills = Add<UI_SkillDescPanelController>("SkillDesc", guide.TutorialPages[3].transform);
        (skills.InitDescTextId, skills.SkillDescIds) = ("UI_SKILL_DESC_INIT", Enumerable.Range(0, 5).Select(i => "UI_SKILL_DESC_" + i).ToArray());
        skills.SkillButtons = Enumerable.Range(0, 5).Select(i => Button("SkillDescButton" + i, skills.transform, skills, "OnButtonClick", i)).ToArray();
        skills.DescPanels = Enumerable.Range(0, 5).Select(i => Obj("DescPanel" + i, skills.transform, true, typeof(Image))).ToArray();
        (skills.InfoTextObj, skills.ButtonGuideObj) = (Obj("InfoText", skills.transform), Obj("ButtonGuide", skills.transform));
        skills.DescText = Label("DescText", skills.transform, "");
        // Page 4 holds the hard mode description.
        Add<UI_HardmodeDescPanelController>("HardmodeDesc", guide.TutorialPages[4].transform);
        // The rotate guide box sits in the bottom bar and twinkles; a guider under the TwoBlock
        // event drives it.
        var rotateGuide = Obj("RotateButtonGuide", ui.BottomUI, true, typeof(Image), typeof(GuideBox)).GetComponent<GuideBox>();
        (rotateGuide.boxImage, rotateGuide.IsTwinkle) = (rotateGuide.GetComponent<Image>(), true);

        var events = Add<GameEventManager>("GameEventManager");
        events.dlManager = Dialogue();
        // The steps run in table order; a step's name makes its object names and eventId, its
        // story word makes its EventID, and its checker type decides when it may start.
        var steps = new (string name, string story, Type checker)[] {
            ("TutorialStart", "START", null), ("FirstPut", "FIRST_PUT", typeof(TutorialStartCheckerOnFirstPutting)), ("TwoBlock", "TWO_BLOCK", typeof(TutorialCheckOnTwoBlock)),
            ("AttackGauge", "ATTACK_GAUGE", typeof(TutorialCheckOnAttackGageFull)), ("Empty5", "EMPTY_5", typeof(TutorialCheckOnEmptyBlockLeft5)), ("Hardmode", "HARDMODE", typeof(TutorialCheckOnHardMode)),
        };
        for (int i = 0; i < steps.Length; i++) {
            var step = Add<GameEventData>(steps[i].name + "Event", events.transform);
            (step.eventId, step.EventID, step.RequireProgressNumber) = (steps[i].name, "EVENT_TUTORIAL_" + steps[i].story, i + 2);
            // Only TutorialStart has no checker; every other step gets its checker type added to
            // its own object.
            if (steps[i].checker != null) step.StartStateChecker = (BaseTutorialStartStateChecker)step.gameObject.AddComponent(steps[i].checker);
            step.IsProgressingOnRun = steps[i].checker == null;   // a lesson that waits for its moment counts once it is over
            // TutorialStart opens no guide page; step i opens page i - 1, so FirstPut opens page 0
            // and Hardmode opens page 4, the hard mode description.
            if (i == 0) continue;
            var page = Add<GuidePanelController>(steps[i].name + "Guide", canvas);
            (page.TutorialPageIndex, step.EventProgressor) = (i - 1, page);
        }
        // Child 2 of the event manager is the third step created, TwoBlock, so the rotate guider
        // hangs under it; reordering the steps moves it to another lesson.
        Add<GuiderController>("RotateGuider", events.transform.GetChild(2)).Guider = rotateGuide.gameObject;
    }

    // ---- the board ----

    /// <summary>The 19 cells in save order, row by row from the top (3, 4, 5, 4, 3), child 9 the centre; each
    /// on the "Cell" layer with its six neighbour detectors in CellDirection order.</summary>
    static GameObject Board() {
        var cells = Obj("Cells");
        int layer = LayerMask.NameToLayer("Cell");
        for (int row = 0, index = 0; row < 5; row++) {
            // Row lengths 5 - |row - 2| give 3, 4, 5, 4, 3, 19 cells in all, with indices 0–2,
            // 3–6, 7–11, 12–15 and 16–18 row by row.
            int count = 5 - Math.Abs(row - 2);
            for (int k = 0; k < count; k++, index++) {
                var cell = Obj("Cell" + index, cells.transform, true, typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(CellBehaviour)).GetComponent<CellBehaviour>();
                cell.gameObject.layer = layer;
                // The mask holds the single bit of the Cell layer that every cell is put on.
                cell.layerMask = 1 << layer;
                // Cells are one unit apart and each row is centred: row 0 (3 cells) has x -1, 0, 1
                // at y 2 × RowHeight ≈ 1.73, and cell 9, k = 2 of row 2, lands at the origin.
                cell.transform.localPosition = new Vector3(k - (count - 1) / 2f, (2 - row) * RowHeight);
                // At 0.9 neighbouring colliders leave a 0.1 gap between them.
                cell.GetComponent<BoxCollider2D>().size = new Vector2(0.9f, 0.9f);
                cell.CellDetectors = Enumerable.Range(0, 6).Select(d => {
                    var detector = Obj(((CellDirection)d).ToString(), cell.transform).transform;
                    // Detector d points at 60 - 60d degrees: 60 (up right), 0 (right), -60, -120,
                    // -180 (left) and -240 = 120 (up left), going clockwise, one unit out, where a
                    // neighbour's centre would be.
                    float angle = (60 - 60 * d) * Mathf.Deg2Rad;
                    detector.localPosition = new Vector3(Mathf.Cos(angle), Mathf.Sin(angle));
                    return detector;
                }).ToArray();
                cell.character = Add<CellCharacter>("Character", cell.transform);
                cell.edgeSprite = Add<SpriteRenderer>("Edge", cell.transform);
            }
        }
        return cells;
    }

    /// <summary>The character of a piece: its number on it, its colour, its animation.</summary>
    static GameObject Piece(int number) {
        // Built inactive under Prefabs; the Text holds the number, which show would print for an
        // active copy.
        var piece = Obj("Piece" + number, prefabs, false, typeof(SpriteRenderer), typeof(Animator), typeof(CharacterProperty), typeof(Text));
        piece.GetComponent<Text>().text = number.ToString();
        return piece;
    }

    /// <summary>The next piece: two next cells that the drag carries, the circle body that turns a pair
    /// (child 1 on the right), the portals and the rotate buttons' target.</summary>
    static NextCellManager NextPiece(GameObject cells) {
        var next = Obj("NextCellManager", null, true, typeof(BoxCollider2D), typeof(NextCellManager), typeof(DragHandler)).GetComponent<NextCellManager>();
        next.transform.position = new Vector3(0, -3.5f);
        // GameHost's drag points its target at the Collider2D of the dragged object, so "drag
        // NextCellManager Cell9" hands this box to the pointer.
        next.GetComponent<BoxCollider2D>().size = new Vector2(2.2f, 1.1f);
        next.GetComponent<DragHandler>().manager = next;
        next.Cells = cells;
        next.NumberChance = new[] { 30f, 40f, 30f, 20f, 10f, 5f, 2f, 1f };
        next.NextCells = Enumerable.Range(0, 2).Select(i => {
            // Both next cells start inactive, and each has its own character child.
            var cell = Obj("NextCell" + i, next.transform, false, typeof(SpriteRenderer), typeof(NextCellBehaviour)).GetComponent<NextCellBehaviour>();
            cell.character = Add<CellCharacter>("Character", cell.transform);
            return cell;
        }).ToArray();
        next.RotateCircleBody = Obj("RotateCircleBody", next.transform);
        // The two ends of the rotate circle sit half a unit either side of its centre, left child
        // first.
        Obj("Left", next.RotateCircleBody.transform).transform.localPosition = new Vector3(-0.5f, 0);
        Obj("Right", next.RotateCircleBody.transform).transform.localPosition = new Vector3(0.5f, 0);
        next.NormalPortal = Obj("NormalPortal", null, false, typeof(ParticleSystem));
        next.HardmodePortal = Obj("HardmodePortal", null, false, typeof(ParticleSystem));
        next.SummoningCircle = Obj("SummoningCircle");
        return next;
    }

    // ---- the HUD ----

    static GameUI Hud(Camera worldCamera, NextCellManager next) {
        var ui = Obj("GameUI", null, true, typeof(UI_CanvasCameraPair), typeof(GameUI)).GetComponent<GameUI>();
        var pair = ui.GetComponent<UI_CanvasCameraPair>();
        pair.PairKey = "GameUI";
        pair.Default = true;
        pair.PairCanvas = Add<Canvas>("Canvas", ui.transform);
        // The canvas renders through a camera in screen space; the camera itself is the pair's own
        // child.
        pair.PairCanvas.renderMode = RenderMode.ScreenSpaceCamera;
        pair.PairCamera = Add<Camera>("Camera", ui.transform);
        var canvas = pair.PairCanvas.transform;
        ui.WorldCamera = worldCamera;
        ui.RotateCircleBody = next.RotateCircleBody;
        ui.DamageUITextPrefab = EffectTextPrefab("DamageText");
        ui.GoldUITextPrefab = EffectTextPrefab("GoldText");

        var top = Obj("TopUI", canvas, true, typeof(RectTransform)).transform;
        top.localPosition = new Vector3(0, 5.5f);
        // Labels are stored by field name through reflection, so each name must match a public
        // GameUI field exactly, or GetField returns null and the build fails. CoinText's parent,
        // TopUI, later receives the coin shop button.
        foreach (var name in new[] { "ScoreText", "HighScoreText", "CoinText", "DiaText", "EarnCoinText", "AttackPointText" })
            typeof(GameUI).GetField(name).SetValue(ui, Label(name, top, ""));

        ui.DialogPanel = Obj("DialogPanel", canvas, false, typeof(Image));
        ui.DialogText = Label("DialogText", ui.DialogPanel.transform, "");
        ui.InformationPanel = Obj("InformationPanel", canvas, false, typeof(Image));
        ui.InformationText = Label("InformationText", ui.InformationPanel.transform, "");
        ui.informationButton = Add<Button>("informationButton", ui.InformationPanel.transform);
        ui.NoMoreSpaceText = Obj("NoMoreSpaceText", canvas, false);
        // The label's text is fixed, so show prints "NO MORE SPACE!" once its inactive parent is
        // shown.
        Label("Text", ui.NoMoreSpaceText.transform, "NO MORE SPACE!");
        ui.EffectTextPanel = Obj("EffectTextPanel", canvas, false);
        ui.SuperEffectiveText = Label("SuperEffectiveText", ui.EffectTextPanel.transform, "SUPER EFFECTIVE!");
        ui.SuperEffectiveText.gameObject.AddComponent<TextEffect>();
        ui.EmoticonList = Emoticons<Image>("EmoticonList", canvas);
        ui.BuffList = Obj("BuffList", canvas);
        Add<Image>("Buff", ui.BuffList.transform).enabled = false;
        ui.NextShieldPopupPanel = Add<Image>("NextShieldPopupPanel", canvas);
        // Three images for the upcoming shield cells, inside the shield popup.
        ui.NextShieldCellImages = Enumerable.Range(0, 3).Select(i => Add<Image>("NextShieldCell" + i, ui.NextShieldPopupPanel.transform)).ToArray();
        ui.MiniCellSprites = Enumerable.Range(1, 7).Select(i => new Sprite { name = "MiniCell" + i }).ToArray();

        // The skill bar: the five skill buttons (potion, fireball, change, undo, upgrader), the rotate buttons and pause.
        ui.BottomUI = (RectTransform)Obj("BottomUI", canvas, true, typeof(RectTransform)).transform;
        ui.BottomUI.localPosition = new Vector3(0, -5.5f);
        ui.SkillPanel = Obj("SkillPanel", ui.BottomUI);
        // The hard mode bar starts inactive, so the HardModeIcon later built inside it is hidden
        // along with it.
        ui.HardModePanel = Obj("HardModePanel", ui.BottomUI, false);
        ui.SkillButtons = new[] { "Potion", "Fireball", "Change", "Undo", "Upgrader" }.Select(skill => {
            var button = Obj(skill + "Button", ui.SkillPanel.transform, true, typeof(Image), typeof(UI_SkillButton)).GetComponent<UI_SkillButton>();
            // Parts creates LockerImage inactive, and the next line reads it, so the two must stay
            // in this order.
            Parts(button, button.transform, "LockerImage");
            button.LockText = Label("LockText", button.LockerImage.transform, "");
            return button;
        }).ToArray();
        // The bool argument tells the two rotate buttons apart for press: "press
        // NextCellManager.Rotate true" clicks RotateRightButton.
        Button("RotateLeftButton", ui.BottomUI, next, "Rotate", false);
        Button("RotateRightButton", ui.BottomUI, next, "Rotate", true);
        // Parts runs last, so every field set above keeps its value and only the named leaf parts
        // are added, the three listed ones inactive.
        Parts(ui, canvas, "ComboText", "LowHPWarningScreenImage", "LowHPWarningHPBG");
        return ui;
    }

    /// <summary>A damage or gold text: pooled, it goes back to the pool by itself.</summary>
    static GameObject EffectTextPrefab(string name) {
        var text = Prefab<EffectText>(name, typeof(TextMeshProUGUI));
        text.textCompo = text.GetComponent<TextMeshProUGUI>();
        text.AutoPooling = true;
        return text.gameObject;
    }

    /// <summary>A list of the emoticons, one child each in EmoticonType order; the list starts hidden.</summary>
    static GameObject Emoticons<T>(string name, Transform parent) where T : Component {
        var list = Obj(name, parent, false);
        // One child per enum name, in EmoticonType's declared order, each one named after its
        // value.
        foreach (var type in Enum.GetNames(typeof(EmoticonType))) Add<T>(type, list.transform, false);
        return list;
    }

    // ---- the battle ----

    static IntruderManager Intruders(Transform canvas) {
        var manager = Add<IntruderManager>("IntruderManager");
        manager.IntruderAppearChanceByLevel = new[] { 40f, 30f, 15f, 8f, 5f, 2f };
        // The current intruder stands at x 2 and the next one waits further right at x 4.5, both
        // at y 3.5.
        manager.CurrentIntruder = Intruder("CurrentIntruder", manager.transform, new Vector3(2, 3.5f));
        manager.NextIntruder = Intruder("NextIntruder", manager.transform, new Vector3(4.5f, 3.5f));
        manager.Monsters = Enumerable.Range(1, 7).Select(level => {
            // Monsters 1 to 7 start inactive at (-1, 3.5), the same point that
            // MonsterSummoningPoint gets below.
            var monster = Obj("Monster" + level, manager.transform, false, typeof(SpriteRenderer), typeof(SummonedMonster)).GetComponent<SummonedMonster>();
            monster.level = level;
            monster.spriteRenderer = monster.GetComponent<SpriteRenderer>();
            monster.transform.position = new Vector3(-1, 3.5f);
            Parts(monster, monster.transform);
            return monster;
        }).ToArray();
        manager.AttackGage = Add<AttackGageController>("AttackGage", manager.transform);
        manager.AttackGage.transform.position = new Vector3(2, 4.3f);
        manager.AttackGage.Gages = Enumerable.Range(0, 5).Select(i => Add<SpriteRenderer>("Gage" + i, manager.AttackGage.transform)).ToArray();
        // Colours match the five gages by index: two yellow, two orange, one red.
        manager.AttackGage.GageColors = new[] { Color.yellow, Color.yellow, new Color(1, 0.5f, 0), new Color(1, 0.5f, 0), Color.red };
        // The intruder's HP bar, name and attack timer are screen-space children of the HUD
        // canvas, placed above the intruder.
        var bar = Obj("Intruder", canvas).transform;
        bar.localPosition = new Vector3(2, 4.8f);
        manager.HpBar = Add<Image>("HpBar", bar);
        manager.HPText = Label("HPText", bar, "");
        manager.CurrentINtruderNameText = Label("NameText", bar, "");
        manager.AttackTimerText = Label("AttackTimerText", bar, "");
        Parts(manager, manager.transform);
        // These two points exist only once Parts has created them, so they are placed after it.
        manager.MonsterSummoningPoint.position = new Vector3(-1, 3.5f);
        manager.MonsterTo.position = new Vector3(1.5f, 3.5f);
        return manager;
    }

    static Intruder Intruder(string name, Transform parent, Vector3 position) {
        var intruder = Obj(name, parent, true, typeof(SpriteRenderer), typeof(Animator), typeof(Rigidbody2D), typeof(Intruder)).GetComponent<Intruder>();
        intruder.transform.position = position;
        intruder.spriteRenderer = intruder.GetComponent<SpriteRenderer>();
        intruder.intruderAnimator = intruder.GetComponent<Animator>();
        intruder.rigidBody = intruder.GetComponent<Rigidbody2D>();
        // A kinematic body is moved by code instead of by physics.
        intruder.rigidBody.isKinematic = true;
        intruder.speed = 2;
        Parts(intruder, intruder.transform);
        return intruder;
    }

    /// <summary>The partner: a tap on it shows its description.</summary>
    static Pet Partner(GameObject cells) {
        var pet = Obj("Pet", null, true, typeof(SpriteRenderer), typeof(Animator), typeof(BoxCollider2D), typeof(WorldObjectButton), typeof(Pet)).GetComponent<Pet>();
        pet.transform.position = new Vector3(-2, 3.5f);
        var click = pet.GetComponent<WorldObjectButton>();
        // The pet carries its own collider and click button, so "tap Pet" reaches ShowPetDesction
        // through GameHost's world tap.
        click.UseAlwayClickable = true;
        click.OnClick.AddPersistentListener(pet, "ShowPetDesction");
        // Child 9 is the board's centre cell at the origin.
        pet.CenterCell = cells.transform.GetChild(9).GetComponent<CellBehaviour>();
        pet.specialCellEdge = new Sprite { name = "SpecialCellEdge" };
        pet.spriteRenderer = pet.GetComponent<SpriteRenderer>();
        pet.animator = pet.GetComponent<Animator>();
        pet.BallonImage = Add<Image>("BallonImage", pet.transform, false);
        pet.BallonText = Label("BallonText", pet.BallonImage.transform, "");
        Parts(pet, pet.transform);
        return pet;
    }

    static BossSkillManager BossSkills(Transform canvas) {
        var skills = Add<BossSkillManager>("BossSkillManager");
        skills.iceCellPrefab = SpecialCell<IceCell>(BossSkillType.IceCell);
        // The ice template starts at HP 2; the stone template cannot be broken and has a turn
        // limit.
        skills.iceCellPrefab.HP = 2;
        skills.stoneCellPrefab = SpecialCell<StoneCell>(BossSkillType.StoneCell);
        skills.stoneCellPrefab.IsBreakable = false;
        skills.stoneCellPrefab.hasTurnLimit = true;
        skills.BossEmoticonList = Emoticons<SpriteRenderer>("BossEmoticonList", skills.transform);
        skills.BossEmoticonList.transform.position = new Vector3(2, 4.8f);
        var coolTime = Obj("SkillCoolTime", canvas, false).transform;
        skills.SkillCoolTimeBar = Add<Image>("SkillCoolTimeBar", coolTime);
        skills.SkillCoolTimeText = Label("SkillCoolTimeText", coolTime, "");
        skills.SkillTitleText = Add<TextMeshProUGUI>("SkillTitleText", canvas, false);
        Parts(skills, skills.transform);
        return skills;
    }

    /// <summary>An ice or stone cell, laid over a board cell by the intruder's skill.</summary>
    static T SpecialCell<T>(BossSkillType type) where T : BaseSpecialCell {
        var cell = Prefab<T>(type.ToString(), typeof(SpriteRenderer));
        cell.Type = type;
        cell.spriteRenderer = cell.GetComponent<SpriteRenderer>();
        cell.HPText = Add<TextMeshPro>("HPText", cell.transform);
        // Only the stone cell gets a turns-left text, next to the HP text that both kinds share.
        if (type == BossSkillType.StoneCell) cell.TurnLeftText = Add<TextMeshPro>("TurnLeftText", cell.transform);
        Parts(cell, cell.transform);
        return cell;
    }

    static void Guards() {
        var guards = Add<WeaponGuardManager>("WeaponGuardManager");
        guards.transform.position = new Vector3(-2.5f, 2.7f);
        // Three guard markers start inactive, with one break effect each, and MarkerChain is the
        // only leaf part that Parts hides.
        guards.GuardMarkers = Enumerable.Range(0, 3).Select(i => Obj("GuardMarker" + i, guards.transform, false, typeof(SpriteRenderer))).ToArray();
        guards.GuardBreakFX = Enumerable.Range(0, 3).Select(i => Add<ParticleSystem>("GuardBreakFX" + i, guards.transform)).ToArray();
        guards.GuardSprites = Enumerable.Range(0, 8).Select(i => new Sprite { name = "Guard" + i }).ToArray();
        guards.ShieldSprite = Add<SpriteRenderer>("ShieldSprite", guards.transform);
        guards.ShieldSprite.enabled = false;
        Parts(guards, guards.transform, "MarkerChain");
    }

    static GameObject GemItem(string name, int amount) {
        var item = Prefab<RandomItemCell>(name, typeof(SpriteRenderer));
        item.cellItemType = CellItemType.Diamond;
        // The blue gem template holds 1 and the red one holds 3.
        item.amount = amount;
        item.ItemSprite = new Sprite { name = name };
        item.AppearSFX = SFXType.GET_DIAMOND;
        item.RotateDistance = 0.3f;
        return item.gameObject;
    }

    // ---- the panels ----

    /// <summary>The panels and their buttons; returns the close buttons that UIController's CloseUI takes.</summary>
    static Button[] Panels(GameUI ui, PlayManager play) {
        var canvas = ui.GetComponent<UI_CanvasCameraPair>().PairCanvas.transform;
        var dialog = PairPanel<ExplainPanel>("ExplainPanel", out ui.explainPanel);
        ui.explainPanel.TextWithImagePanel = Obj("TextWithImagePanel", dialog);
        Parts(ui.explainPanel, ui.explainPanel.TextWithImagePanel.transform, "ReplayButton");
        // Parts puts ExplainText under TextWithImagePanel, so it is moved up to the dialog,
        // keeping its local placement.
        ui.explainPanel.ExplainText.transform.SetParent(dialog, false);
        // This close button gets no listener here; it is returned so CloseUI can be attached to
        // it.
        var close = Button("CloseButton", dialog);

        // Pause: resume, restart and to the lobby (each asks first), exit with save.
        dialog = PairPanel<PausePanel>("PausePanel", out ui.pausePanel);
        Parts(ui.pausePanel, dialog);
        // ExitWithSaveButton is one of the buttons that Parts has just created.
        ui.pausePanel.ExitWithSaveButton.onClick.AddPersistentListener(play, "ExitWithSave");
        Button("ResumeButton", dialog, ui.pausePanel, "Close");
        Button("RestartButton", dialog, play, "GameRestart");
        Button("LobbyButton", dialog, play, "ToLobby");

        // Continue: a tap on the panel takes a second off; an ad or 10 gems revive.
        dialog = PairPanel<ContinuePanel>("ContinuePanel", out ui.continuePanel);
        // The whole tap area is one button calling ReduceTimer on each tap.
        Button("TapArea", dialog, ui.continuePanel, "ReduceTimer");
        Parts(ui.continuePanel, dialog, "NomoreAd");
        ui.continuePanel.ContinueByPotionButton.onClick.AddPersistentListener(ui.continuePanel, "OnRedPotionClick");
        ui.continuePanel.ContinueByAD.onClick.AddPersistentListener(ui.continuePanel, "OnWatchAd");
        ui.continuePanel.ContinueButton.onClick.AddPersistentListener(ui.continuePanel, "OnContinueButtonClick");

        // The results: the run is over, so its menu restarts or leaves at once.
        dialog = PairPanel<GameOverPanel>("GameOverPanel", out ui.gameOverPanel);
        var over = ui.gameOverPanel;
        over.Dialog = dialog.gameObject;
        over.GoldPanel = Obj("GoldPanel", dialog, false);
        Parts(over, dialog, "NomoreAd", "AdsBonusGoldText");
        // EvaluationText exists only after Parts and gets a fixed text.
        over.EvaluationText.text = "NEW BEST!";
        over.DoubleCoinButton.onClick.AddPersistentListener(over, "OnDoubleCoinAdWatch");
        // Both menu buttons pass true, and they sit under the MenuButtons object that Parts
        // created.
        Button("RestartButton", over.MenuButtons.transform, play, "RunRestart", true);
        Button("LobbyButton", over.MenuButtons.transform, play, "RunToLobby", true);
        // The new partner panel is kept on the results panel, and its close button is the second
        // one returned.
        dialog = PairPanel<NewPartnerPanel>("NewPartnerPanel", out over.newPartnerPanel);
        Parts(over.newPartnerPanel, dialog);
        var closePartner = Button("CloseButton", dialog);
        // The rating panel is reached only through its two buttons' listeners.
        dialog = PairPanel<RatingUsPanel>("RatingUsPanel", out var rating);
        Button("OKButton", dialog, rating, "OnOK");
        Button("NoButton", dialog, rating, "OnNo");

        var levelUp = PairPanel<LevelUpPanel>("LevelUpPanel", out ui.levelUpPanel);
        Parts(ui.levelUpPanel, levelUp);
        ui.levelUpPanel.SkillChance = new[] { 1f, 1f, 1f, 1f, 1f };
        // Five skill images named after LevelUpSkillType values 0 to 4, matched by index to the
        // five SkillChance entries.
        ui.levelUpPanel.SkillImages = Enumerable.Range(0, 5).Select(i => new Sprite { name = ((LevelUpSkillType)i).ToString() }).ToArray();
        ui.levelUpPanel.items = Enumerable.Range(0, 3).Select(i => {
            var item = Add<LevelUpItem>("LevelUpItem" + i, levelUp);
            // SelectButton is added first and its Button gets the listener; Parts then fills
            // SelectButton's leaf parts and the item's own, on the same object.
            item.gameObject.AddComponent<SelectButton>().GetComponent<Button>().onClick.AddPersistentListener(item, "OnClickItem");
            item.explainText = ui.levelUpPanel.ExplainText;
            Parts(item.GetComponent<SelectButton>(), item.transform);
            Parts(item, item.transform);
            return item;
        }).ToArray();
        ui.levelUpPanel.absorbManaBuff = Add<AbsorbManaBuff>("AbsorbManaBuff", levelUp);
        // The +20 MANA text is a screen-space child of the HUD canvas that starts hidden.
        ui.levelUpPanel.absorbManaBuff.Text = Add<TextMeshProUGUI>("AbsorbManaText", canvas, false);
        ui.levelUpPanel.absorbManaBuff.Text.text = "+20 MANA";
        Parts(ui.levelUpPanel.absorbManaBuff, ui.levelUpPanel.absorbManaBuff.transform);
        ui.levelUpPanel.ConfirmButton.onClick.AddPersistentListener(ui.levelUpPanel, "ConfirmSkill");
        Button("RefreshButton", levelUp, ui.levelUpPanel, "OnRefreshSkill");
        // Hard mode's bar: its icon explains the mode.
        var hardModeIcon = Button("HardModeIcon", ui.HardModePanel.transform);
        var iconHandler = hardModeIcon.gameObject.AddComponent<HardModeIconClickHandler>();
        (iconHandler.DesctionTextId, iconHandler.sprite) = ("UI_HARDMODE_DESC", new Sprite { name = "HardModeIcon" });
        // The icon's own handler receives the click, using the hard mode description id and its
        // sprite.
        hardModeIcon.onClick.AddPersistentListener(iconHandler, "OnClick");

        // Coins in a run: the coin button opens the exchange, gems for coins or an ad for coins (once).
        Add<DialogPanelManager>("DialogPanelManager");
        var exchange = FullScreen(Obj("ExchangeCoinPanel", canvas, false, typeof(Image), typeof(ExchangeCoinPanel))).GetComponent<ExchangeCoinPanel>();
        (exchange.canvas, exchange.Dialog) = (canvas.GetComponent<Canvas>(), Obj("Dialog", exchange.transform, true, typeof(Image)));
        // CoinText's parent is TopUI, so the shop button sits next to the coin count.
        Button("CoinShopButton", ui.CoinText.transform.parent, exchange, "Show");
        Button("CloseButton", exchange.Dialog.transform, exchange, "Close");
        var adItem = Button("ItemAD", exchange.Dialog.transform);
        var purchase = adItem.gameObject.AddComponent<PurchaseCoinManager>();
        adItem.onClick.AddPersistentListener(purchase, "OnWatchAd");
        // Buttons Item1 to Item3 pass 0 to 2 to PurchaseCoin, and the same three buttons are given
        // to both the panel and the purchase manager.
        var items = Enumerable.Range(0, 3).Select(i => Button("Item" + (i + 1), exchange.Dialog.transform, purchase, "PurchaseCoin", i)).ToArray();
        (exchange.Item1, exchange.Item2, exchange.Item3) = (items[0], items[1], items[2]);
        (purchase.Item1, purchase.Item2, purchase.Item3, purchase.ItemAD) = (items[0], items[1], items[2], adItem);

        ui.bossAppearPanel = Add<BossAppearPanel>("BossAppearPanel", canvas, false);
        Parts(ui.bossAppearPanel, ui.bossAppearPanel.transform);
        ui.messageBoxPanel = Add<MessageBoxPanel>("MessageBoxPanel", canvas, false);
        Parts(ui.messageBoxPanel, ui.messageBoxPanel.transform);
        Button("OKButton", ui.messageBoxPanel.transform, ui.messageBoxPanel, "OnOK");
        Button("CancelButton", ui.messageBoxPanel.transform, ui.messageBoxPanel, "OnCancel");

        var combo = ui.specialComboPanel = Add<SpecialComboPanel>("SpecialComboPanel", canvas, false);
        // TRIPLE CHAIN adds a fixed 100 for the combo 1, 2, 3; GRAND CHAIN uses the multiply type
        // with 2 for 1, 2, 3, 4.
        combo.Combos = new[] {
            new SpecialCombo { ComboTitle = "TRIPLE CHAIN", comboNumber = new[] { 1, 2, 3 }, addType = ScoreAdditionalType.STATIC_ADD, addAmount = 100 },
            new SpecialCombo { ComboTitle = "GRAND CHAIN", comboNumber = new[] { 1, 2, 3, 4 }, addType = ScoreAdditionalType.MULTIPLY, addAmount = 2 },
        };
        combo.sprites = Enumerable.Range(1, 7).Select(i => new Sprite { name = "Monster" + i }).ToArray();
        combo.MonsterImages = Enumerable.Range(0, 4).Select(i => Add<Image>("MonsterImage" + i, combo.transform)).ToArray();
        combo.EffectTimes = new[] { 0.3f, 0.3f, 0.3f, 0.5f, 0.5f };
        Parts(combo, combo.transform);
        // The explain panel's close comes first, then the new partner panel's close.
        return new[] { close, closePartner };
    }

    /// <summary>A screen that UIController opens and closes (see Screen); returns its dialog.</summary>
    static Transform PairPanel<T>(string key, out T panel) where T : Component {
        // The same key serves both arguments of Screen, and the returned dialog is where the
        // panel's parts go.
        panel = Screen<T>(key, key);
        return Dialog(panel);
    }

    // ---- building blocks of this scene ----

    /// <summary>A prefab: built once, kept out of the scene under the inactive Prefabs, copied by the code.
    /// Active itself, as its asset is, so that a copy starts active.</summary>
    static T Prefab<T>(string name, params Type[] more) where T : Component =>
        Obj(name, prefabs, true, more.Append(typeof(T)).ToArray()).GetComponent<T>();

    /// <summary>For each leaf part the behaviour's inspector leaves unset (a text, image, button, effect, sound,
    /// animator, sprite, transform or plain object), a child of `under` named after the field holding it;
    /// those named in `hidden` start inactive.</summary>
    static void Parts(Component behaviour, Transform under, params string[] hidden) {
        if (behaviour == null) return;
        // The walk climbs from the behaviour's own type up to MonoBehaviour, and DeclaredOnly
        // reads each level's fields exactly once, private ones included.
        for (var t = behaviour.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                // Only public or SerializeField fields are filled, and a field that already holds
                // a live object is skipped; this is why hand-set fields survive.
                if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.GetValue(behaviour) is UnityEngine.Object o && o) continue;
                var type = f.FieldType;
                bool plain = type == typeof(GameObject) || type == typeof(Transform);
                // Only single leaf types match, so arrays and sprites are never filled here and
                // must be set by the caller.
                if (!plain && !new[] { typeof(Graphic), typeof(Button), typeof(ParticleSystem), typeof(AudioSource), typeof(Animator), typeof(SpriteRenderer), typeof(RectTransform) }.Any(l => l.IsAssignableFrom(type))) continue;
                // The child takes the field's name and gets the field's type as its component, or
                // none for a GameObject or Transform; it starts active unless named in hidden.
                var go = Obj(f.Name, under, !hidden.Contains(f.Name), plain ? new Type[0] : new[] { type });
                // A GameObject field receives the child, a Transform field its transform, and any
                // other field the component of its type.
                f.SetValue(behaviour, type == typeof(GameObject) ? go : plain ? go.transform : (object)go.GetComponent(type));
            }
    }
}
