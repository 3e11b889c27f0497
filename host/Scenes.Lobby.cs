/*
 * Builds the lobby scene in code: the main camera, the data managers, a hand-made default screen,
 * and a set of screens that UIController opens and closes by key. Screen makes each screen's
 * canvas with a "Dialog" image as its first child, and Dialog later finds it by that position, so
 * every screen's parts are added after its Screen call. One UIController is shared: the first
 * UIController() call creates it, and later calls find and return it. The build list items and the
 * dungeon rooms both come from the Rooms table in one loop. The story's event objects are wired
 * last, after the entrance item they point to exists.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class Scenes {
    // ---- UI building blocks ----

    /// <summary>A UI object with an Image (so it is a RectTransform that a tap can reach) and a Button wired to
    /// the target's method, as a scene's persistent listener is.</summary>
    static T Button<T>(string name, Transform parent, UnityEngine.Object target = null, string method = null, object argument = null, bool active = true) where T : Button {
        // The same Image is both the tap target and the Button's targetGraphic, so the button's
        // colour transitions tint it.
        var button = Obj(name, parent, active, typeof(Image), typeof(T)).GetComponent<T>();
        button.targetGraphic = button.GetComponent<Image>();
        // With no target the button gets no listener here; callers such as the start and list
        // buttons wire theirs later.
        if (target != null) button.onClick.AddPersistentListener(target, method, argument);
        return button;
    }

    /// <summary>
    /// Plain-Button overload, so call sites need no type argument.
    /// </summary>
    static Button Button(string name, Transform parent, UnityEngine.Object target = null, string method = null, object argument = null, bool active = true) =>
        Button<Button>(name, parent, target, method, argument, active);

    /// <summary>
    /// Setting isOn happens before the listener is added, so the starting value never reaches the
    /// target's method.
    /// </summary>
    static Toggle Toggle(string name, Transform parent, bool isOn, UnityEngine.Object target = null, string method = null) {
        var toggle = Obj(name, parent, true, typeof(Image), typeof(Toggle)).GetComponent<Toggle>();
        toggle.isOn = isOn;
        if (target != null) toggle.onValueChanged.AddPersistentListener(target, method);
        return toggle;
    }

    /// <summary>A screen that UIController opens by its key: the object holding the screen's script and its
    /// UI_CanvasCameraPair stays active, its Canvas (first child: the dialog) and Camera are what open and close.</summary>
    static T Screen<T>(string name, string key, bool onCanvas = false) where T : Component {
        // With onCanvas the root carries the Canvas itself; otherwise a child "Canvas" object
        // holds it and the root keeps only T and the pair.
        var root = Obj(name, null, true, onCanvas ? new[] { typeof(Canvas), typeof(GraphicRaycaster), typeof(T) } : new[] { typeof(T) });
        // Reuses a pair already on the root, if there is one, so the root never ends up with two.
        var pair = root.GetComponent<UI_CanvasCameraPair>() ?? root.AddComponent<UI_CanvasCameraPair>();
        pair.PairKey = key;
        pair.PairCanvas = onCanvas ? root.GetComponent<Canvas>() : Obj("Canvas", root.transform, true, typeof(Canvas), typeof(GraphicRaycaster)).GetComponent<Canvas>();
        // The Dialog is the canvas's first child. With onCanvas the canvas is the root, so the
        // Camera must be added after this line, or GetChild(0) in Dialog would return the camera.
        FullScreen(Obj("Dialog", pair.PairCanvas.transform, true, typeof(Image)));
        pair.PairCamera = Add<Camera>("Camera", root.transform);
        return root.GetComponent<T>();
    }

    /// <summary>
    /// Works only for objects whose pair canvas has the dialog as child 0, as Screen builds it.
    /// MainScreen has no such child.
    /// </summary>
    static Transform Dialog(Component screen) => screen.GetComponent<UI_CanvasCameraPair>().PairCanvas.transform.GetChild(0);

    /// <summary>A screen's or panel's background, stretched over its canvas: while it shows, it is in front of the world.</summary>
    static GameObject FullScreen(GameObject background) {
        // The cast relies on an Image being on the object. Only the anchors change, so any
        // existing offsets remain.
        var rect = (RectTransform)background.transform;
        (rect.anchorMin, rect.anchorMax) = (Vector2.zero, Vector2.one);
        return background;
    }

    /// <summary>The data managers that read the game's data; returns the sprites' holder.</summary>
    static SpriteData DataManagers() {
        // Lobby ignores the returned SpriteData.
        Add<TextDataManager>("TextDataManager");
        Add<PetDataManager>("PetDataManager");
        Add<DialogueTextDataManager>("DialogueTextDataManager");
        return Add<SpriteData>("SpriteData");
    }

    // ---- Lobby ----

    /// <summary>Each room of the dungeon: its building id, coins, gems and the room it needs; the story that
    /// plays once it is built (rooms 3, 5, 7 and 8 have none).</summary>
    static readonly (int gold, int gems, int require, string story)[] Rooms = {
        (1000, 0, -1, "EVENT_BUILD_0"), (2000, 0, 0, "EVENT_BUILD_1"), (3000, 5, 0, "EVENT_BUILD_2"), (5000, 10, 1, ""),
        (8000, 20, 2, "EVENT_BUILD_4"), (10000, 0, 3, ""), (15000, 30, 4, "EVENT_BUILD_6"), (20000, 50, 5, ""),
        (30000, 80, 7, ""), (50000, 100, 8, "EVENT_BUILD_9"),
    };

    /// <summary>
    /// Day n uses index n−1: Day1 gives 500 coins and Day7 gives 20 diamonds. The panel gets
    /// exactly one item per entry.
    /// </summary>
    static readonly (AssetType type, int amount)[] AttendanceRewards = {
        (AssetType.Coin, 500), (AssetType.Coin, 1000), (AssetType.Diamond, 5), (AssetType.Coin, 1500),
        (AssetType.Coin, 2000), (AssetType.Diamond, 10), (AssetType.Diamond, 20),
    };

    static void Lobby() {
        // The "MainCamera" tag is what Camera.main looks up.
        var camera = Obj("Main Camera", null, true, typeof(Camera), typeof(Com.LuisPedroFonseca.ProCamera2D.ProCamera2DShake), typeof(GameCamera));
        camera.tag = "MainCamera";
        DataManagers();
        Add<EventSystem>("EventSystem");

        // The main UI (the default screen): assets, the menu, the portal with the start button.
        var main = Obj("MainScreen", null, true, typeof(UI_CanvasCameraPair)).GetComponent<UI_CanvasCameraPair>();
        main.PairKey = "Main";
        main.Default = true;
        main.PairCanvas = Obj("Canvas", main.transform, true, typeof(Canvas), typeof(GraphicRaycaster)).GetComponent<Canvas>();
        main.PairCamera = Add<Camera>("Camera", main.transform);
        var canvas = main.PairCanvas.transform;
        // LobbyUI sits at the scene root, but all its texts and panels are created under the main
        // canvas.
        var lobbyUI = Add<LobbyUI>("LobbyUI");
        lobbyUI.HighScoreText = Label("HighScoreText", canvas, "");
        lobbyUI.CoinText = Label("CoinText", canvas, "");
        lobbyUI.DiaText = Label("DiaText", canvas, "");
        // The popup starts inactive, with its text as a child.
        lobbyUI.PopupPanel = Obj("PopupPanel", canvas, false, typeof(Image));
        lobbyUI.PopupText = Label("PopupText", lobbyUI.PopupPanel.transform, "");
        var menu = Obj("MainUI", canvas, true, typeof(Image));
        lobbyUI.MainUI = menu;
        lobbyUI.Portal = Obj("Portal", canvas, true, typeof(Image));
        var manager = Add<LobbyManager>("LobbyManager");
        var petButton = Button<UI_LockableButton>("PetButton", menu.transform);
        var shopButton = Button<UI_LockableButton>("ShopButton", menu.transform);
        // The same two buttons are handed to the ContensLocker at the end of Lobby, which is why
        // they get a lock image and an alarm text.
        foreach (var locked in new[] { petButton, shopButton }) {
            locked.AlaramTextID = "UI_TEXT_LOCKED";
            // The lock image starts hidden.
            locked.LockImage = Add<Image>("LockImage", locked.transform, false);
        }
        var buildListButton = Button("BuildListButton", menu.transform);
        // This button gets a second persistent listener later, the progressor's OnClick, which is
        // added after GameStart.
        var startButton = Button("NormalStartButton", lobbyUI.Portal.transform, manager, "GameStart");
        // The hard-mode portal starts inactive, together with its start button and icon.
        manager.HardModePortal = Obj("HardModePortal", canvas, false, typeof(Image));
        Button("HardModeStartButton", manager.HardModePortal.transform, manager, "HardModeGameStart");
        var hardModeIcon = Button("HardModeIcon", manager.HardModePortal.transform);
        var iconHandler = hardModeIcon.gameObject.AddComponent<HardModeIconClickHandler>();
        iconHandler.DesctionTextId = "UI_HARDMODE_DESC";
        iconHandler.sprite = new Sprite { name = "HardModeIcon" };
        // The icon's click reaches the handler only through this persistent listener.
        hardModeIcon.onClick.AddPersistentListener(iconHandler, "OnClick");
        manager.PetAnimator = Add<Animator>("Pet");

        // The build list: an item for each room, in building order.
        var buildingPanel = Screen<BuildingPanel>("BuildingPanel", "BuildingPanel");
        // The panel keeps a reference to its own pair, the one Screen created.
        buildingPanel.pair = buildingPanel.GetComponent<UI_CanvasCameraPair>();
        // "BuildingPanel" must equal the key passed to Screen, or AddUI opens nothing. This is
        // also the first UIController() call, which creates the controller.
        buildListButton.onClick.AddPersistentListener(UIController(), "AddUI", "BuildingPanel");
        // The filter starts off.
        buildingPanel.FilterToggle = Toggle("FilterToggle", Dialog(buildingPanel), false, buildingPanel, "ApplyFilter");
        buildingPanel.grid = Add<VerticalLayoutGroup>("Grid", Dialog(buildingPanel));
        var dungeon = Add<DungeonDataManager>("DungeonDataManager");
        // The dungeon manager gets the grid object that holds every BuildingItem.
        dungeon.BuildingItemGrid = buildingPanel.grid.gameObject;
        dungeon.AudioUnderConstruction = Add<AudioSource>("AudioUnderConstruction");
        dungeon.AudioMoveFinish = Add<AudioSource>("AudioMoveFinish");
        // Each clip carries only a name, copied from its AudioSource's object.
        foreach (var audio in new[] { dungeon.AudioUnderConstruction, dungeon.AudioMoveFinish }) audio.clip = new AudioClip { name = audio.name };
        dungeon.smokeParticle = Add<ParticleSystem>("SmokeParticle");
        // Index i is both the item's and the room's Buildings id, so Rooms must stay in the enum's
        // order. For example, i = 4 costs 8000 coins and 20 gems and requires room 2.
        for (int i = 0; i < Rooms.Length; i++) {
            var item = Add<BuildingItem>("BuildingItem" + i, buildingPanel.grid.transform);
            item.id = (Buildings)i;
            item.title_id = "UI_BUILDING_TITLE_" + i;
            item.explain_id = "UI_BUILDING_EXPLAIN_" + i;
            (item.goldCost, item.diamondCost) = (Rooms[i].gold, Rooms[i].gems);
            // Room 0's require of −1 is cast to Buildings as it stands.
            item.RequireBuilding = (Buildings)Rooms[i].require;
            // Only the BossRoom item needs all monster pets.
            item.NeedAllMonsterPet = item.id == Buildings.BossRoom;
            item.TitleText = Label("TitleText", item.transform, "");
            item.ExplainText = Label("ExplainText", item.transform, "");
            item.GoldCostText = Label("GoldCostText", item.transform, "");
            item.DiamondCostText = Label("DiamondCostText", item.transform, "");
            item.RequireBuildingTitleText = Label("RequireBuildingTitleText", Obj("RequireBuilding", item.transform, true, typeof(Image)).transform, "");
            item.BuildingImage = Add<Image>("BuildingImage", item.transform);
            item.PurchaseButton = Button("PurchaseButton", item.transform, item, "OnPurchaseClick");
            item.PurchaseButtonText = Label("PurchaseButtonText", item.PurchaseButton.transform, "");

            // Each room is clickable (collider and GameObjectClick) and is linked back to its
            // build item below.
            var room = Obj("Room" + i, dungeon.transform, true, typeof(BoxCollider2D), typeof(DungeonCell), typeof(GameObjectClick));
            // Two rows of five, 2 units apart: i = 0 is placed at (−4, 6), i = 4 at (4, 6), i = 5
            // at (−4, 4), and i = 9 at (4, 4).
            room.transform.position = new Vector3(i % 5 * 2 - 4, 6 - i / 5 * 2, 0);
            var cell = room.GetComponent<DungeonCell>();
            cell.building = item.id;
            cell.buldingItem = item;
            // Rooms with an empty story get an empty event id.
            cell.AfterConstructionEventID = Rooms[i].story;
            cell.defaultHexCell = Obj("DefaultHexCell", room.transform);
            // The built cell starts inactive, and the default hex cell shows.
            cell.BulidingCell = Obj("BuildingCell", room.transform, false);
            room.GetComponent<GameObjectClick>().OnClick.AddPersistentListener(cell, "ShowBuildingDescription");
        }

        // Built here so the GameEventManager can be given it near the end.
        var dialogue = Dialogue();

        var explain = Screen<ExplainPanel>("ExplainPanel", "ExplainPanel");
        explain.ExplainText = Label("ExplainText", Dialog(explain), "");
        // The text-with-image panel starts hidden. Its text and image are children of it, not of
        // the dialog.
        explain.TextWithImagePanel = Obj("TextWithImagePanel", Dialog(explain), false, typeof(Image));
        explain.imageText = Label("ImageText", explain.TextWithImagePanel.transform, "");
        explain.explainImage = Add<Image>("ExplainImage", explain.TextWithImagePanel.transform);
        explain.ReplayButton = Button("ReplayButton", Dialog(explain), explain, "OnClickReplay");
        // CloseUI goes through the shared controller instead of the panel.
        Button("CloseButton", Dialog(explain), UIController(), "CloseUI");

        var attendance = Screen<AttendanceCheckPanel>("AttendanceCheckPanel", "AttendanceCheckPanel");
        // The lobby manager holds the panel directly.
        manager.attendanceCheckPanel = attendance;
        attendance.rewardItems = Obj("RewardItems", Dialog(attendance), true, typeof(Image));
        for (int day = 0; day < AttendanceRewards.Length; day++) {
            var item = Add<AttendanceItem>("Day" + (day + 1), attendance.rewardItems.transform);
            (item.rewardType, item.rewardAmount) = AttendanceRewards[day];
            item.RewardText = Label("RewardText", item.transform, "");
            // The stamp starts hidden.
            item.Stamp = Obj("Stamp", item.transform, false, typeof(Image));
        }
        Button("CloseButton", Dialog(attendance), UIController(), "CloseUI");

        var petManage = Screen<PetManagePanel>("PetManagePanel", "PetManagePanel");
        // Opens the pet screen through the controller by its key.
        petButton.onClick.AddPersistentListener(UIController(), "AddUI", "PetManagePanel");
        // Each call makes a separate inactive prefab, and the shop gets its own at the shop's
        // setup.
        petManage.petItemPrefab = PetItemPrefab();
        petManage.PetGridList = Obj("PetGridList", Obj("PetScroll", Dialog(petManage), true, typeof(Image)).transform, true, typeof(Image), typeof(GridLayoutGroup));
        petManage.NoPetText = Label("NoPetText", Dialog(petManage), "No pet");
        petManage.CurrentPetNameText = Label("CurrentPetNameText", Dialog(petManage), "");
        petManage.CurrentPetImage = Add<Image>("CurrentPetImage", Dialog(petManage));
        // Both side filters start on and share one refresh method.
        petManage.IntruderSideFilter = Toggle("IntruderSideFilter", Dialog(petManage), true, petManage, "RefreshList");
        petManage.MonsterSideFilter = Toggle("MonsterSideFilter", Dialog(petManage), true, petManage, "RefreshList");
        Button("CloseButton", Dialog(petManage), UIController(), "CloseUI");

        var acquisition = Screen<PetAcquisitionPanel>("PetAcquisitionPanel", "PetAcquisitionPanel");
        // Points at the same object Dialog returns.
        acquisition.Dialog = Dialog(acquisition).gameObject;
        acquisition.lightBG = Add<Image>("LightBG", Dialog(acquisition));
        acquisition.PetImage = Add<Image>("PetImage", Dialog(acquisition));
        acquisition.PetNameText = Label("PetNameText", Dialog(acquisition), "");
        acquisition.PetAbilityText = Label("PetAbilityText", Dialog(acquisition), "");
        acquisition.UIAnimator = Add<Animator>("PetAnimator", Dialog(acquisition));
        acquisition.EventAudio = Add<AudioSource>("EventAudio", acquisition.transform);
        acquisition.EventAudio.clip = new AudioClip { name = "PetAcquisition" };
        // The acquisition panel keeps the pet-management panel.
        acquisition.petManagePanel = petManage;
        Button("CloseButton", Dialog(acquisition), UIController(), "CloseUI");

        var rating = Screen<RatingUsPanel>("RatingUsPanel", "RatingUsPanel");
        Button("OKButton", Dialog(rating), rating, "OnOK");
        Button("NoButton", Dialog(rating), rating, "OnNo");
        // The main canvas is passed for the credit panel, and the shop button is passed so it can
        // be wired to the shop.
        LobbyScreens(menu.transform, main.PairCanvas, shopButton);

        // The story: the first visit's events in child order, and the actions they hand on to.
        var guider = Add<BuildStructureGuider>("BuildStructureGuider");
        // Both guide boxes are named "GuideBox" and start hidden under the buttons they mark.
        guider.BuildListButtonGuideBox = Add<Image>("GuideBox", buildListButton.transform, false);
        // Looked up after the room loop, which created every BuildingItem.
        guider.EnteranceBuildButtonGuideBox = Add<Image>("GuideBox", dungeon.GetBuildingItem(Buildings.Entrance).PurchaseButton.transform, false);
        (guider.BulidListButton, guider.EnteranceBuildButton, guider.NormalStartButton) = (buildListButton, dungeon.GetBuildingItem(Buildings.Entrance).PurchaseButton, startButton.gameObject);
        // Added to the start button as its second listener, after GameStart.
        var startProgressor = Add<GameStartEventProgressor>("GameStartEventProgressor");
        startButton.onClick.AddPersistentListener(startProgressor, "OnClick");
        // The controller already exists by now, so this returns the existing one and discards it.
        UIController();
        var events = Add<GameEventManager>("GameEventManager");
        events.dlManager = dialogue;
        // The intro event requires progress 0 and hands control to the guider. Its start checker
        // sits on the same object.
        var intro = Add<GameEventData>("BuildEntranceEvent", events.transform);
        (intro.eventId, intro.EventID, intro.RequireProgressNumber, intro.EventProgressor) = ("BuildEntrance", "EVENT_LOBBY_INTRO", 0, guider);
        intro.StartStateChecker = intro.gameObject.AddComponent<TutorialCheckStructureExist>();
        // The locker is a child of the intro event and locks the pet and shop buttons while the
        // event runs.
        var locker = Add<ContensLocker>("ContensLocker", intro.transform);
        (locker.UseLockOnRun, locker.TargetButtons) = (true, new[] { petButton, shopButton });
        // The first-start event needs progress 1 and fires only on the "entrance_built" parameter.
        var start = Add<GameEventData>("FirstStartEvent", events.transform);
        (start.eventId, start.RequireProgressNumber, start.EventProgressor) = ("FirstStart", 1, startProgressor);
        (start.IsTriggerByParameter, start.RequireParameter) = (true, new[] { "entrance_built" });
    }

    /// <summary>The shop, settings, credits, exit, the ad button and the services they call.</summary>
    static void LobbyScreens(Transform menu, Canvas mainCanvas, Button shopButton) {
        Add<DialogPanelManager>("DialogPanelManager");

        // Built with Obj instead of the Button helper, and wired to its own ADWatchButton.
        var adButton = Obj("ADWatchButton", menu, true, typeof(Image), typeof(Button), typeof(ADWatchButton));
        adButton.GetComponent<Button>().onClick.AddPersistentListener(adButton.GetComponent<ADWatchButton>(), "OnMakeMoneyClick");
        var rank = Add<UI_RankAndAchievement>("RankAndAchievement", menu);
        Button("LeaderboardButton", rank.transform, rank, "OnLeaderboardShow");
        Button("AchievementButton", rank.transform, rank, "OnAchievementShow");

        // The shop: its assets (an ad for gems, gems for coins, the store's products) and its pets.
        var shop = Screen<ShopPanel>("ShopPanel", "ShopPanel", onCanvas: true);
        // The menu's shop button calls the shop's ShowAssetPanel directly, rather than going
        // through AddUI.
        shopButton.onClick.AddPersistentListener(shop, "ShowAssetPanel");
        Button("AssetTab", Dialog(shop), shop, "ShowAssetPanel");
        Button("PetTab", Dialog(shop), shop, "ShowPetPanel");
        Button("CloseButton", Dialog(shop), UIController(), "CloseUI");
        shop.AssetPanel = Obj("AssetPanel", Dialog(shop), true, typeof(Image)).GetComponent<RectTransform>();
        // Each row is name, type, gem cost, gold reward, gem reward and product id. For example,
        // GOLD costs 10 gems for 1000 gold, and AD_GEM rewards 5 gems.
        foreach (var (name, type, gems, gold, reward, product) in new[] {
            ("AD_GEM", ShopItemType.ADReward, 0, 0, 5, ""), ("GOLD", ShopItemType.DiamondToGold, 10, 1000, 0, ""),
            ("NOADS", ShopItemType.IAP, 0, 0, 0, "hexagon_noads"), ("GEM1", ShopItemType.IAP, 0, 0, 100, "hexagon_gem1"),
            ("GEM2", ShopItemType.IAP, 0, 0, 500, "hexagon_gem2") }) {
            var item = Add<ShopItem>("ShopItem_" + name, shop.AssetPanel);
            (item.itemType, item.DiamondCost, item.rewardGold, item.rewardDiamond, item.ProductId, item.ProductName) = (type, gems, gold, reward, product, name);
            (item.itemTitleTextString, item.itemExplainTextString) = ("UI_SHOP_" + name + "_TITLE", "UI_SHOP_" + name + "_EXPLAIN");
            // Only NOADS is non-consumable.
            item.IsComsumableItem = name != "NOADS";
            item.itemTitleText = Label("TitleText", item.transform, "");
            item.itemExplainText = Label("ExplainText", item.transform, "");
            item.itemImage = Add<Image>("ItemImage", item.transform);
            item.itemUseButton = Button("UseButton", item.transform, item, "OnPurchaseButtonClick");
            item.PriceText = Label("PriceText", item.itemUseButton.transform, "");
            item.PurchasedItemPanel = Obj("PurchasedItemPanel", item.transform, true, typeof(Image));
            // Only the ad item gets the hidden "no more ads" panel and its error text.
            if (type != ShopItemType.ADReward) continue;
            item.NomoreAd = Obj("NomoreAd", item.transform, false, typeof(Image));
            item.AdErrorText = Label("AdErrorText", item.NomoreAd.transform, "");
        }
        shop.PetPanel = Obj("PetPanel", Dialog(shop), true, typeof(Image)).GetComponent<RectTransform>();
        shop.petItemPrefab = PetItemPrefab();
        shop.PetGridList = Obj("PetGridList", Obj("PetScroll", shop.PetPanel, true, typeof(Image)).transform, true, typeof(Image), typeof(GridLayoutGroup));
        shop.NoPetText = Label("NoPetText", shop.PetPanel, "No pet");
        shop.MonsterSideFilter = Toggle("MonsterSideFilter", shop.PetPanel, true, shop, "RefreshList");
        // Both filters start on, as on the pet-management screen.
        shop.IntruderSideFilter = Toggle("IntruderSideFilter", shop.PetPanel, true, shop, "RefreshList");

        // The settings: sound, language (a menu of its own), coupons, cloud save, purchases, credits.
        var settings = Screen<SettingPanel>("SettingPanel", "SettingPanel");
        // Opened through the panel's own Show, not by key.
        Button("SettingButton", menu, settings, "Show");
        var bar = Add<MenuNavigationBarController>("MenuBar", Dialog(settings));
        // The back button starts hidden, and the bar's Back and Close handle navigation.
        bar.backButton = Button("BackButton", bar.transform, bar, "Back", active: false);
        bar.closeButton = Button("CloseButton", bar.transform, bar, "Close");
        var settingMenu = Add<MenuUIItem>("SettingMenu", Dialog(settings));
        var languageMenu = Add<MenuUIItem>("LanguageMenu", Dialog(settings));
        (settingMenu.menuController, settingMenu.Default, languageMenu.menuController) = (bar, true, bar);
        (settings.MusicOnImage, settings.MusicOffImage) = (new Sprite { name = "MusicOn" }, new Sprite { name = "MusicOff" });
        settings.BGMButton = Button("BGMButton", settingMenu.transform, settings, "OnBGMClick");
        settings.BGMImage = Add<Image>("BGMImage", settings.BGMButton.transform);
        settings.EffectButton = Button("EffectButton", settingMenu.transform, settings, "OnEffectClick");
        settings.EffectImage = Add<Image>("EffectImage", settings.EffectButton.transform);
        settings.TutorialButton = Button("TutorialButton", settingMenu.transform, settings, "OnTutorialClick");
        settings.CloudSaveButton = Button("CloudSaveButton", settingMenu.transform, settings, "OnCloudSaveClick");
        settings.CloudLoadButton = Button("CloudLoadButton", settingMenu.transform, settings, "OnCloudLoadClick");
        Button("RestoreButton", settingMenu.transform, settings, "RestoreClick");
        // Passes languageMenu as the argument to the bar's AddUI.
        Button("LanguageButton", settingMenu.transform, bar, "AddUI", languageMenu);
        foreach (var (name, language) in new[] { ("KoreanButton", SystemLanguage.Korean), ("EnglishButton", SystemLanguage.English), ("ChineseButton", SystemLanguage.ChineseSimplified) })
            Button(name, languageMenu.transform, settings, "OnLanguageClick", (int)language);
        var coupon = Add<CouponPanel>("CouponPanel", Dialog(settings), false);
        settings.CouponPanel = coupon.gameObject;
        // The coupon panel starts inactive, and this button activates its GameObject directly.
        Button("CouponButton", settingMenu.transform, coupon.gameObject, "SetActive", true);
        coupon.inputField = Obj("CouponInput", coupon.transform, true, typeof(Image), typeof(InputField)).GetComponent<InputField>();
        Button("CouponOKButton", coupon.transform, coupon, "CheckCoupon");
        settings.loadingPanel = Add<LoadingPanel>("LoadingPanel", Dialog(settings), false);
        settings.loadingPanel.Icon = Add<Image>("Icon", settings.loadingPanel.transform);
        settings.loadingPanel.loadingText = Label("LoadingText", settings.loadingPanel.transform, "");
        // The loading panel's close button starts hidden and deactivates the panel.
        settings.loadingPanel.CloseButton = Button("CloseButton", settings.loadingPanel.transform, settings.loadingPanel.gameObject, "SetActive", false, active: false);
        (settings.loadingPanel.SaveIcon, settings.loadingPanel.LoadIcon) = (new Sprite { name = "Save" }, new Sprite { name = "Load" });

        // Not a Screen: it sits at the root, starts inactive, is stretched full screen, and opens
        // only through its own Show.
        var credit = FullScreen(Obj("CreditPanel", null, false, typeof(Image), typeof(CreditPanel))).GetComponent<CreditPanel>();
        (credit.canvas, credit.Dialog) = (mainCanvas, Obj("Dialog", credit.transform, true, typeof(Image)));
        credit.CloseButton = Button("CloseButton", credit.Dialog.transform, credit, "Close");
        Label("CreditText", credit.Dialog.transform, "Hex Dungeon");
        Button("CreditButton", settingMenu.transform, credit, "Show");

        var exit = Screen<ExitPanel>("ExitPanel", "ExitPanel");
        // The controller keeps the exit pair in its own field.
        UIController().ExitPair = exit.GetComponent<UI_CanvasCameraPair>();
        Button("OKButton", Dialog(exit), exit, "OnExitGame");
        Button("CancelButton", Dialog(exit), UIController(), "CloseUI");
    }

    /// <summary>The story's dialogue: one box, its marker, the background and the talk sound.</summary>
    static DialogueManager Dialogue() {
        // Opened by the key "Dialogue". Its Dialog image doubles as the background.
        var dialogue = Screen<DialogueManager>("DialogueManager", "Dialogue");
        dialogue.Background = Dialog(dialogue).GetComponent<Image>();
        // IsCannotBack is set on the dialogue's pair.
        dialogue.GetComponent<UI_CanvasCameraPair>().IsCannotBack = true;
        // Black at half opacity.
        dialogue.DefaultColor = new Color(0, 0, 0, 0.5f);
        // The box starts inactive.
        var box = Obj("DialogueBox", Dialog(dialogue), false, typeof(Image), typeof(DialogPanelBehaviour)).GetComponent<DialogPanelBehaviour>();
        box.characterImage = Add<Image>("CharacterImage", box.transform);
        box.nameText = Label("NameText", Obj("NamePanel", box.transform, true, typeof(Image)).transform, "");
        box.dialogText = Label("DialogText", box.transform, "");
        box.Marker = Add<DialogueMarker>("Marker", box.transform);
        box.Marker.gameObject.AddComponent<Image>();
        // One named sprite per DialogueMarkerType name, in the enum's declared order.
        box.Marker.markerSprites = Enum.GetNames(typeof(DialogueMarkerType)).Select(n => new Sprite { name = n }).ToArray();
        // The manager's box array holds just this one box.
        dialogue.DialogueBox = new[] { box.gameObject };
        // The skip button starts hidden and gets no listener here.
        dialogue.skipButton = Button("SkipButton", Dialog(dialogue), active: false);
        dialogue.talkSoundFX = Obj("TalkSound", dialogue.transform, true, typeof(AudioSource), typeof(VolumeController)).GetComponent<AudioSource>();
        // Clip named "Talk" on the volume-controlled source.
        dialogue.talkSoundFX.clip = new AudioClip { name = "Talk" };
        return dialogue;
    }

    /// <summary>The scene's UIController, made once.</summary>
    static UIController UIController() =>
        Engine.AllObjects().Select(o => o.GetComponent<UIController>()).FirstOrDefault(c => c != null) ?? Add<UIController>("UIController");

    /// <summary>The pet list's item, kept inactive as a prefab.</summary>
    static PetItem PetItemPrefab() {
        // Inactive, at the scene root.
        var item = Add<PetItem>("PetItem", null, false);
        item.SelectedText = "UI_PET_SELECTED";
        item.NotSelectedText = "UI_PET_NOT_SELECTED";
        foreach (var name in new[] { "NameText", "CostText", "RequireText", "APText", "SelectText", "GradeText" })
            typeof(PetItem).GetField(name).SetValue(item, Label(name, item.transform, ""));
        foreach (var name in new[] { "GoldImage", "DiamondImage", "IntruderSideImage", "MonsterSideImage" })
            typeof(PetItem).GetField(name).SetValue(item, Add<Image>(name, item.transform));
        // The pet image is the button's own Image, so tapping the picture calls OnItemImageClick.
        item.PetImage = Button("PetImage", item.transform, item, "OnItemImageClick").GetComponent<Image>();
        item.PurchaseButton = Button("PurchaseButton", item.transform, item, "OnPurchasePet");
        item.PetAni = Add<Animator>("PetAni", item.transform);
        return item;
    }
}
