/*
 * Holds the game's option settings, currencies, owned companions and one in-progress game, and
 * moves them between memory and ObscuredPrefs storage under the key names declared below. Awake
 * calls Initialize, which subscribes to the tamper event, loads options and player data through
 * LoadConfigValues, then loads scenario progress; its body runs once per object. The audio setters
 * both persist the value and push it to AudioManager's sources, so AudioManager must exist
 * whenever they run. After a tamper event sets the cheating flag, currency, score and in-progress
 * game data are neither loaded nor written, while option settings still are.
 */
using UnityEngine;

public class GameParameter : Singleton<GameParameter> {
    public int SaveDataVersion = 1;

    public const string SocialTypeSaveName = "SocialServiceType";
    public const string BGMVolumeName = "BGMVolume";
    public const string SFXVolumeName = "SFXVolume";
    public const string BGMMuteName = "BGMMute";
    public const string SFXMuteName = "SFXMute";
    public const string ShowCellTextName = "ShowCellTextName";
    public const string CoinDataName = "MKCoin";
    public const string HighScoreName = "MKHScore";
    public const string HardModeScoreName = "MKHardScore";
    public const string DiaDataName = "MKDia";
    /// <summary>
    /// When this key is absent it reads as 1, meaning the first-run grant in LoadConfigValues is
    /// still pending; it is set to 0 once the grant is made.
    /// </summary>
    public const string JustInstalled = "JustInstalled";
    public const string BuildDataName = "MKBuildData";
    /// <summary>
    /// Used as a prefix with "_" plus the slot index, for example MKPetOwnData_2; the bare key only
    /// exists in the older layout that LoadConfigValues migrates.
    /// </summary>
    public const string PetDataName = "MKPetOwnData";
    public const string UnityAdID = "YOUR_UNITY_ADS_GAME_ID";
    public const string LastOpenDateName = "LastOpenData";
    public const string AttendanceProccessDayName = "AttendanceDay";
    public const string SavedGameExistName = "SavedGameExist";
    public const string CurrentPetIDName = "MKCurrentPet";
    public const string UserDoRatingName = "MKRating";
    public const string SaveDataVersionName = "SaveDataVersion";
    public const string NoADPurchasedKey = "NOADPURCHASED";
    public SocialServiceType serviceType;
    //Cloud
    public string loginID = string.Empty;
    public string socialNickname = string.Empty;
    public Texture socialPicture;

    /// <summary>
    /// Kept as obscured values in memory; lastOpenDate and AttendanceProccessDay are loaded and
    /// saved only while cheating is false.
    /// </summary>
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredLong lastOpenDate = 0;
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt AttendanceProccessDay = 0;

    /// <summary>
    /// While true, SaveCurrentGame writes nothing, so no in-progress game is stored during that
    /// mode.
    /// </summary>
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredBool HardModeStarted = false;

    //저장되는 값

    public bool IsGameSaved
    {
        // Reads the same flag that SaveCurrentGame sets to true and LoadSavedGame checks; an
        // absent key counts as no saved game.
        get {
            return CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetBool(GameParameter.SavedGameExistName, false);
        }
        set {
            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool(GameParameter.SavedGameExistName, value);
        }
    }

    public PlayerData playerData;
    public PlayData SavedGameData;
    public ScenraioProcessData scenarioData;

    public bool ShowCellText
    {
        get {
            return IsShowText;
        }
        set {
            IsShowText = value;
            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt(ShowCellTextName, value ? 1 : 0);
        }
    }
    public int BGMVolume
    {
        get {
            return BGM_Volume;
        }
        set {
            // Volumes map to the source by dividing by ten, so 7 becomes 0.7. While muted the
            // value is still stored, so unmuting later restores it.
            BGM_Volume = value;
            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt(BGMVolumeName, value);

            if (!BGMMute) {
                Singleton<AudioManager>.Instance.BGMAudio.volume = value / 10.0f;
            }
        }
    }
    public int SFXVolume
    {
        get {
            return SFX_Volume;
        }
        set {
            SFX_Volume = value;
            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt(SFXVolumeName, value);
            if (!SFXMute) {
                Singleton<AudioManager>.Instance.SFXAudio.volume = value / 10.0f;
            }
        }
    }
    public bool BGMMute
    {
        get {
            return IsBGMMute;
        }
        set {
            IsBGMMute = value;
            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt(BGMMuteName, value ? 1 : 0);
            // Muting forces the BGM source to 0; unmuting recomputes it from the stored
            // BGM_Volume, for example 4 gives 0.4.
            if (value) {
                Singleton<AudioManager>.Instance.BGMAudio.volume = 0.0f;
            } else {
                Singleton<AudioManager>.Instance.BGMAudio.volume = BGM_Volume / 10.0f;
            }
        }
    }
    public bool SFXMute
    {
        get {
            return IsSFXMute;
        }
        set {
            IsSFXMute = value;

            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt(SFXMuteName, value ? 1 : 0);
        }
    }

    /// <summary>
    /// Backing fields for the properties above. Assigning them directly changes nothing in
    /// AudioManager or storage until SaveValues writes them.
    /// </summary>
    private int BGM_Volume;
    private int SFX_Volume;
    private bool IsBGMMute;
    private bool IsSFXMute;
    private bool IsShowText;
    public bool UserDoRating;
    public bool LatingUsShown; //세션당 한번

    public bool FirstLobbyEnter;
    public bool StartGameWithTutorial;

    public int PlayCount;

    public Coupon[] CouponArray;

    /// <summary>
    /// Set only by OnCheatingDetected in this class; once true, every save and load of currencies,
    /// scores and in-progress games in this class is skipped.
    /// </summary>
    public bool cheating = false; //치트변수

    private bool Initialized = false;
    /// <summary>
    /// Option settings are written unconditionally; currencies, scores, companion slots, attendance
    /// data, selected companion and the no-ads flag only when no tampering was detected.
    /// </summary>
    public void SaveValues() {
        //Preference에 옵션 값 저장

        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt(ShowCellTextName, IsShowText ? 1 : 0);
        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt(BGMVolumeName, BGM_Volume);
        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt(SFXVolumeName, SFX_Volume);
        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt(BGMMuteName, IsBGMMute ? 1 : 0);
        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt(SFXMuteName, IsSFXMute ? 1 : 0);
        
        if(!cheating)
        {
            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt(CoinDataName, playerData.Coin);
            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt(DiaDataName, playerData.Diamond);
            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt(HighScoreName, playerData.HighScore);
            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt(HardModeScoreName, playerData.HardModeScore);
            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt(BuildDataName, playerData.BuildData);
            // One key per slot, so the number of slots written follows the length of OwnPetData.
            for (int i = 0; i < playerData.OwnPetData.Length; i++) {
                CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt(PetDataName + "_" + i, playerData.OwnPetData[i]);
            }
            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetLong(LastOpenDateName, lastOpenDate);
            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt(AttendanceProccessDayName, AttendanceProccessDay);
            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt(CurrentPetIDName, playerData.SelectedPetID);
            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool(NoADPurchasedKey, playerData.NoADPurchased);
        }
    }

    /// <summary>
    /// Writes only coin, diamond and build data, a smaller set than SaveValues; LoadConfigValues
    /// calls it right after the first-run grant.
    /// </summary>
    public void SaveAssetData() {
        if(!cheating)
        {
            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt(CoinDataName, playerData.Coin);
            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt(DiaDataName, playerData.Diamond);
            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt(BuildDataName, playerData.BuildData);
        }
    }

    //저장된 게임 데이터를 저장합니다.
    public void SaveCurrentGame(PlayData data) {
        // Either a detected tampering or hard mode leaves any previously stored game untouched.
        if (cheating) {
            return;
        }
        if (HardModeStarted) {
            return;
        }

        // The existence flag is set only after all fields below, so LoadSavedGame reports a saved
        // game only once a complete set of keys has been written.
        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("SavedScore", data.SavedScore);
        // StoneCellData is indexed with the same counter as CellData, so it must be at least as
        // long. Its values use the "SavedIceCellData" prefix plus an index, which differs from the
        // single unindexed "SavedIceCellData" key below.
        for (int i = 0; i < data.CellData.Length; i++) {
            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("SavedCellData" + i.ToString(), data.CellData[i]);
            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("SavedIceCellData" + i.ToString(), data.StoneCellData[i]);
        }
        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("SavedIceCellData", data.IceCellData);
        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("SavedNextCellData0", data.NextCellData[0]);
        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("SavedNextCellData1", data.NextCellData[1]);
        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetFloat("SavedManaAmount", data.SavedMana);
        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("SavedUpgraderCost", data.SavedItemUpgraderCost);
        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("SavedPotionCost", data.SavedItemPotionCost);
        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("SavedEarnedCoin", data.EarnedCoin);
        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("SavedCurrentPetID", data.CurrentPetID);
        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("SavedIntruderID", data.CurrentIntruderPetID);
        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("SavedNextIntruderID", data.NextIntruderID);
        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("SavedIntruderHP", data.CurrentIntruderHP);
        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("SavedIntruderCoolTime", data.CurrentIntruderSkillCoolTime);
        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("SavedIntruderLevel", data.CurrentIntruderLevel);
        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetFloat("SavedManaReduceAmount", data.ManaReduceAmount);
        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("SavedSilencedSkillData", data.SilencedSkillData);
        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("SavedSilenceDuration", data.SilenceDuration);
        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("SavedPlayerInitHP", data.PlayerInitHP);
        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("SavedPlayerCurrentHP", data.PlayerCurrentHP);
        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("SavedAttackGageAmount", data.AttackGageAmount);
        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("SavedAttackBlock", data.AttackBlock);
        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool("SavedShieldCreatedName", data.ShieldCreated);
        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool("AdWatched", data.AdWatched);
        //bool타입을 저장
        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool(SavedGameExistName, true);
    }

    public bool LoadSavedGame(ref PlayData data) {
        // With no saved-game flag it returns false and leaves data exactly as the caller passed
        // it.
        if (!CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetBool(SavedGameExistName, false))
            return false;

        data.SavedScore = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("SavedScore", 0);
        // Cell arrays are always rebuilt at 19 entries and the next-cell array at 2, regardless of
        // what was saved; any missing index reads as 0.
        data.CellData = new CodeStage.AntiCheat.ObscuredTypes.ObscuredInt[19];
        data.StoneCellData = new CodeStage.AntiCheat.ObscuredTypes.ObscuredInt[19];
        for (int i = 0; i < data.CellData.Length; i++) {
            data.CellData[i] = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("SavedCellData" + i.ToString(), 0);
            data.StoneCellData[i] = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("SavedIceCellData" + i.ToString(), 0);
        }
        data.IceCellData = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("SavedIceCellData", 0);
        data.NextCellData = new CodeStage.AntiCheat.ObscuredTypes.ObscuredInt[2];
        // Each key has its own default when absent, for example 1 for the first next cell and both
        // intruder IDs, 2 for the upgrader cost and 100 for the potion cost.
        data.NextCellData[0] = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("SavedNextCellData0", 1);
        data.NextCellData[1] = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("SavedNextCellData1", 0);
        data.SavedMana = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetFloat("SavedManaAmount", 0.0f);
        data.SavedItemUpgraderCost = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("SavedUpgraderCost", 2);
        data.SavedItemPotionCost = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("SavedPotionCost", 100);
        data.EarnedCoin = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("SavedEarnedCoin", 0);
        data.CurrentPetID = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("SavedCurrentPetID", 0);
        data.CurrentIntruderPetID = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("SavedIntruderID", 1);
        data.CurrentIntruderHP = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("SavedIntruderHP", 0);
        data.CurrentIntruderSkillCoolTime = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("SavedIntruderCoolTime", 0);
        data.CurrentIntruderLevel = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("SavedIntruderLevel", 0);
        data.NextIntruderID = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("SavedNextIntruderID", 1);
        data.ManaReduceAmount = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetFloat("SavedManaReduceAmount", 0.0f);
        data.SilencedSkillData = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("SavedSilencedSkillData", 0);
        data.SilenceDuration = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("SavedSilenceDuration", 0);
        data.PlayerInitHP = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("SavedPlayerInitHP", 0);
        data.PlayerCurrentHP = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("SavedPlayerCurrentHP", 0);
        data.AttackGageAmount = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("SavedAttackGageAmount", 0);
        data.AttackBlock = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("SavedAttackBlock", 0);
        data.ShieldCreated = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetBool("SavedShieldCreatedName", false);
        data.AdWatched = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetBool("AdWatched", false);
        return true;
    }

    public void LoadConfigValues()
    {
        // A fresh PlayerData replaces any earlier one, so values set on playerData before this
        // call are lost; OwnPetData's length comes from PlayerData.
        playerData = new PlayerData();
        // Volumes are assigned before the mute flags. On a muted device BGMVolume first pushes,
        // say, 0.5 to the source, because IsBGMMute is still false, and then BGMMute drops it to
        // 0.
        BGMVolume = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt(BGMVolumeName, 5);
        SFXVolume = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt(SFXVolumeName, 5);
        BGMMute = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt(BGMMuteName, 0) == 1;
        SFXMute = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt(SFXMuteName, 0) == 1;
        // This flag is read through Unity's plain PlayerPrefs rather than ObscuredPrefs.
        UserDoRating = PlayerPrefs.GetInt(UserDoRatingName, 0) == 1;

        // When tampering was already detected, playerData keeps the defaults from its constructor.
        if(!cheating)
        {
            playerData.Coin = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt(CoinDataName, 0);
            playerData.HighScore = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt(HighScoreName, 0);
            playerData.HardModeScore = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt(HardModeScoreName, 0);
            playerData.Diamond = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt(DiaDataName, 0);
            playerData.BuildData = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt(BuildDataName, 0);

            bool ExistPetData = false;
            // Older saves kept one companion value under the bare key with no index suffix. It is
            // read into slot 0 and written under slot 0's key before the bare key is deleted, so
            // this branch runs at most once per device.
            if (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.HasKey(PetDataName))
            {
                playerData.OwnPetData[0] = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt(PetDataName, 0);
                ExistPetData = true;
                CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt(PetDataName + "_0", playerData.OwnPetData[0]);

                CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.DeleteKey(PetDataName);
            }

            for (int i = 0; i < playerData.OwnPetData.Length; i++)
            {
                // Slot 0 was just filled from the legacy key and written under its indexed key, so
                // reading it again here is skipped.
                if (i == 0 && ExistPetData) {
                    continue;
                }
                playerData.OwnPetData[i] = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt(PetDataName + "_" + i, 0);
            }
            playerData.SelectedPetID = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt(CurrentPetIDName, 0);
            lastOpenDate = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetLong(LastOpenDateName, 0);
            AttendanceProccessDay = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt(AttendanceProccessDayName, 0);
            // Cell text is switched off on every load, and the setter also stores 0.
            ShowCellText = false;

            // First run with an empty wallet: Coin 0 becomes 5000 and Diamond 0 becomes 50;
            // non-zero balances are kept. The flag is cleared so the grant happens once.
            if(CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt(JustInstalled, 1) == 1) {
                if(playerData.Coin == 0) {
                    playerData.Coin = 5000; //최초시만 지급
                }
                if(playerData.Diamond == 0) {
                    playerData.Diamond = 50;
                }
                CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt(JustInstalled, 0);
                SaveAssetData(); //최초로 해줌.
            }
            playerData.NoADPurchased = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetBool(NoADPurchasedKey, false);

            // ADManager may not exist yet; the flag is still loaded into playerData, so
            // SetNoAdPuchase or other code can apply it later.
            if(playerData.NoADPurchased && ADManager.Instance != null) {
                ADManager.Instance.SetNoads();
            }
        }
    }
    /// <summary>
    /// Saves options and player data, then removes the handler from the static tamper event so the
    /// event no longer references this destroyed object.
    /// </summary>
    void OnDestroy() {
        SaveValues();
        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.OnAlterationDetected -= OnCheatingDetected;
    }

	void Awake () {
        Initialize();
    }

    public bool IsInitialized
    {
        get {
            return Initialized;
        }
    }

    public void Initialize()
    {
        // Repeated calls from Awake or SetNoAdPuchase return here, so data is loaded only once and
        // the handler is added only once.
        if(Initialized)
        {
            return;
        }

        Initialized = true;
	    // Subscribing before LoadConfigValues means tampering detected during the option reads
	    // already sets cheating before the currency block is checked.
	    CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.OnAlterationDetected += OnCheatingDetected; //값 변조 발견

	    LoadConfigValues();

        // Scenario progress is loaded after player data, through ScenraioProcessData's own
        // LoadProgress.
        scenarioData = new ScenraioProcessData();
	    scenarioData.LoadProgress();
	}

    private void OnCheatingDetected() {
        cheating = true;
    }

    /// <summary>
    /// Initializes first because LoadConfigValues replaces playerData; setting the flag on an
    /// uninitialized object would otherwise be lost when loading runs later. The flag is stored
    /// even if ADManager is absent.
    /// </summary>
    public void SetNoAdPuchase() {
        if (!Initialized)
        {
            Initialize();
        }

        playerData.NoADPurchased = true;
        if(ADManager.Instance != null)
        {
            ADManager.Instance.SetNoads();
        }
        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool(NoADPurchasedKey, playerData.NoADPurchased);
    }

    public void LoadingStart() {
    }
}
