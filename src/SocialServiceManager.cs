/*
 * Wraps Google Play Games services for sign-in, leaderboards, achievements and one cloud save
 * slot. Start records the session start time, then initializes and activates the Play Games
 * platform with saved games enabled, then signs in; both steps return at once when UseGPGS is
 * false. ReportScore and ReportAchievement are static and drop the report when there is no
 * instance or no signed-in user. CloudSave and CloudLoad both go through SaveRestore, which opens
 * the slot and then either packs player data into a byte array or unpacks it through
 * OnRestoreData. The byte order written must match the order read.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using CodeStage.AntiCheat;
using CodeStage.AntiCheat.ObscuredTypes;
using GooglePlayGames.BasicApi.SavedGame;

public class SocialServiceManager : Singleton<SocialServiceManager>
{
    public bool UseGPGS = false;
    public const string SaveDataKey = "SaveDataStrKey";
    /// <summary>
    /// Session start; the played time stored in save metadata is measured from here and is not
    /// summed across sessions.
    /// </summary>
    DateTime startTime;

    /// <summary>
    /// Reused buffer for the save payload, cleared before each save is packed.
    /// </summary>
    private List<byte> DataList = new List<byte>();
    public readonly static string[] iOSAchievementsIds = new string[]{
        "hdungeon_ach_1",
        "hdungeon_ach_2",
        "hdungeon_ach_3",
        "hdungeon_ach_4",
        "hdungeon_ach_5",
        "hdungeon_ach_6",
        "hdungeon_ach_7",
        "hdungeon_ach_8",
        "hdungeon_ach_9",
        "hdungeon_ach_10",
        "hdungeon_ach_11",

    };

    public readonly static string[] iOSLeaderboardIds = new string[]{
        "hdungeon_lb_1",
        "hdungeon_lb_2",
    };

    protected override void Start()
    {
        base.Start();

        startTime = DateTime.Now;

        InitializeGPGS();

        // SignIn relies on the platform activated just above.
        SignIn();
    }
    void InitializeGPGS()
    {
        if (UseGPGS == false)
            return;

        Debug.Log("Start Initialize GPGS");

        //GPGS 초기 설정
        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
        .EnableSavedGames()
        .Build();

        // Saved games are enabled in this config because SaveRestore uses the SavedGame client.
        PlayGamesPlatform.InitializeInstance(config);
        PlayGamesPlatform.DebugLogEnabled = false;

        // Activate makes Play Games the Social platform, so the Social calls below go through it.
        PlayGamesPlatform.Activate();
        print("GPGS Activate");



    }

    void OnEnable()
    {
    }

    void OnDisable()
    {
    }

    //로그인
    public void SignIn()
    {
        if (UseGPGS == false)
            return;

        Debug.Log("Start Login");

        // The result is only logged; later calls check Social.localUser.authenticated themselves.
        Social.localUser.Authenticate((bool success) => {
            if (success) {
                Debug.Log("로그인 성공");
            } else {
                Debug.Log("로그인 실패...");
            }
        });
    }
    
    void CloudInited(bool result)
    {
        Debug.Log("클라우드 서비스 초기화 : " + result);
    }

    #region AchieveMent 달성/리더보드
    public void ShowAchievementUI()
    {

        // Without sign-in, the screen shows once sign-in succeeds.
        if(!Social.localUser.authenticated)
        Social.localUser.Authenticate((bool success) => {
            if (success)
            {
                Social.ShowAchievementsUI();
            }
        });
        else
        Social.ShowAchievementsUI();
    }

    public void ShowLeaderboardUI()
    {

        // As with achievements, the screen shows once sign-in succeeds.
        if (!Social.localUser.authenticated)
            Social.localUser.Authenticate((bool success) =>
            {
                if (success)
                {
                    Social.ShowLeaderboardUI();
                }
            });
        else
            Social.ShowLeaderboardUI();

        
    }

    /// <summary>
    /// Drops the score without a message to the caller when no instance exists or no user is signed
    /// in. NORMAL and HARD map to their leaderboard ids, MAX and any other value do nothing, and no
    /// completion callback is passed.
    /// </summary>
    public static void ReportScore(LeaderBoardType _type, int score)
    {
        if (Instance == null)
        {
            Debug.Log("소셜 서비스 매니저가 Null!");
            return;
        }
        if (!Social.localUser.authenticated)
        {
            Debug.Log("로그인 되지 않았습니다.");
            return;
        }
        switch (_type)
        {
            case LeaderBoardType.NORMAL:
                Social.ReportScore(score, GPGSIds.leaderboard_normal, null);
                break;
            case LeaderBoardType.HARD:
                Social.ReportScore(score, GPGSIds.leaderboard_hard, null);
                break;
            case LeaderBoardType.MAX:
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Progress 100 unlocks the achievement outright. Each enum value maps to one id, MAX does
    /// nothing, and the same instance and sign-in checks as ReportScore apply.
    /// </summary>
    public static void ReportAchievement(Achievements _type)
    {
        if (Instance == null)
        {
            Debug.Log("소셜 서비스 매니저가 Null!");
            return;
        }
        if (!Social.localUser.authenticated)
        {
            Debug.Log("로그인 되지 않았습니다.");
            return;
        }

        switch (_type)
        {
            case Achievements.WELCOME_TO_THE_DUNGEON:
                Social.ReportProgress(GPGSIds.achievement_welcome_to_the_dungeon, 100f, null);
                break;
            case Achievements.DRAGONS_BREATH:
                Social.ReportProgress(GPGSIds.achievement_dragons_breath, 100f, null);
                break;
            case Achievements.BEGINNER:
                Social.ReportProgress(GPGSIds.achievement_beginner, 100f, null);
                break;
            case Achievements.ROOKIE:
                Social.ReportProgress(GPGSIds.achievement_rookie, 100f, null);
                break;
            case Achievements.VERTERAN:
                Social.ReportProgress(GPGSIds.achievement_veteran, 100f, null);
                break;
            case Achievements.EXPERT:
                Social.ReportProgress(GPGSIds.achievement_expert, 100f, null);
                break;
            case Achievements.ELITE:
                Social.ReportProgress(GPGSIds.achievement_elite, 100f, null);
                break;
            case Achievements.DUNGEON_MASTER:
                Social.ReportProgress(GPGSIds.achievement_dungeon_master, 100f, null);
                break;
            case Achievements.GOTCHA:
                Social.ReportProgress(GPGSIds.achievement_gotcha, 100f, null);
                break;
            case Achievements.PET_COLLECTOR:
                Social.ReportProgress(GPGSIds.achievement_pet_collector, 100f, null);
                break;
            case Achievements.PET_MANIA:
                Social.ReportProgress(GPGSIds.achievement_pet_mania, 100f, null);
                break;
            case Achievements.MAX:
                break;
            default:
                break;
        }
    }
    #endregion

    #region 클라우드 저장

    public void CloudSave(Action<bool> OnSaveCompleted)
    {
        // With GPGS off the callback is never called, so callers must not wait on it.
        if (UseGPGS == false)
            return;

        SaveRestore(false, OnSaveCompleted);
    }

    public void CloudLoad(Action<bool> OnLoadCompleted)
    {
        if (UseGPGS == false)
            return;

        SaveRestore(true, OnLoadCompleted);
    }

    //Save Or Load
    private void SaveRestore(bool restore, Action<bool> resultCallback)
    {
        // When no user is signed in the callback gets false synchronously; every other path
        // answers from a Play Games callback.
        if (!Social.localUser.authenticated)
        {
            resultCallback(false);
            return;
        }

        // One fixed slot name, so each save overwrites the same cloud slot and each load reads it.
        string currentSaveName = "LastSavingData";
        ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;

        // Opens the slot from cache or network; on a conflict, automatic resolution uses the
        // UseOriginal strategy.
        savedGameClient.OpenWithAutomaticConflictResolution(
            currentSaveName,
            DataSource.ReadCacheOrNetwork,
            ConflictResolutionStrategy.UseOriginal,
            (openStatus, game) =>
            {
                if (openStatus == SavedGameRequestStatus.Success)
                {
                    if (restore)
                    {
                        savedGameClient.ReadBinaryData(game,
                            (readStatus, data) =>
                            {
                                if (readStatus == SavedGameRequestStatus.Success)
                                {
                                    // Parse failures make OnRestoreData return false, which is
                                    // passed straight to the caller.
                                    resultCallback(OnRestoreData(data));
                                }
                                else
                                {
                                    resultCallback(false);
                                }
                            });
                    }
                    else
                    {
                        var builder = new SavedGameMetadataUpdate.Builder();
                        // Played time is the span since Start in this run; e.g. a save 10 minutes
                        // after launch records 10 minutes.
                        TimeSpan ts = DateTime.Now - startTime;
                        builder = builder
                            .WithUpdatedPlayedTime(ts)
                            .WithUpdatedDescription("게임저장시간 " + DateTime.Now);

                        SavedGameMetadataUpdate updatedMetaData = builder.Build();

                        // Layout: Coin, Diamond, HighScore, BuildData, each pet entry,
                        // progress_number, two coupon flags, SelectedPetID, then one flag per
                        // CouponArray entry. Ints read back as 4 bytes and bools as 1, so with 3
                        // pets and 2 coupons the payload is 16 + 12 + 4 + 2 + 4 + 2 = 40 bytes.
                        DataList.Clear();
                        DataList.AddRange(BitConverter.GetBytes(Singleton<GameParameter>.Instance.playerData.Coin));
                        DataList.AddRange(BitConverter.GetBytes(Singleton<GameParameter>.Instance.playerData.Diamond));
                        DataList.AddRange(BitConverter.GetBytes(Singleton<GameParameter>.Instance.playerData.HighScore));
                        DataList.AddRange(BitConverter.GetBytes(Singleton<GameParameter>.Instance.playerData.BuildData));

                        // The pet count is not stored; OnRestoreData reads as many entries as the
                        // current OwnPetData length, so both must agree.
                        for (int i = 0; i < Singleton<GameParameter>.Instance.playerData.OwnPetData.Length; i++)
                        {
                            DataList.AddRange(BitConverter.GetBytes(Singleton<GameParameter>.Instance.playerData.OwnPetData[i]));
                        }

                        DataList.AddRange(BitConverter.GetBytes(Singleton<GameParameter>.Instance.scenarioData.progress_number));
                        DataList.AddRange(BitConverter.GetBytes(ObscuredPrefs.GetBool("BicCouponName", false)));
                        DataList.AddRange(BitConverter.GetBytes(ObscuredPrefs.GetBool("GOOGLEFEATUREDGIFT", false)));

                        DataList.AddRange(BitConverter.GetBytes(Singleton<GameParameter>.Instance.playerData.SelectedPetID));
                        // Flags follow CouponArray order, and the restore matches them by
                        // position, not by name.
                        for (int i = 0; i < Singleton<GameParameter>.Instance.CouponArray.Length; i++)
                        {
                            DataList.AddRange(BitConverter.GetBytes(ObscuredPrefs.GetBool(Singleton<GameParameter>.Instance.CouponArray[i].CouponName, false)));
                        }

                        // The whole payload replaces the slot's data; the callback reports only
                        // the commit status.
                        savedGameClient.CommitUpdate(game, updatedMetaData, DataList.ToArray(),
                        (commitStatus, savedGame) =>
                        {
                            if (commitStatus == SavedGameRequestStatus.Success)
                            {
                                resultCallback(true);
                            }
                            else
                            {
                                resultCallback(false);
                            }
                        });
                    }
                }
                else
                {
                    resultCallback(false);
                }
            });
    }

    /// <summary>
    /// Restores fields in the exact save order, advancing seek by each field's size. Fields
    /// assigned before an exception stay assigned. A short payload in the leading int block fails
    /// the whole restore, while from the coupon flags on each field has its own fallback.
    /// </summary>
    private bool OnRestoreData(byte[] data)
    {
        try
        {
            List<byte> list = new List<byte>();
            list.Clear();
            list.AddRange(data);

            int seek = 0;
            Singleton<GameParameter>.Instance.playerData.Coin = BitConverter.ToInt32(list.ToArray(), seek);
            seek += 4;

            Singleton<GameParameter>.Instance.playerData.Diamond = BitConverter.ToInt32(list.ToArray(), seek);
            seek += 4;

            Singleton<GameParameter>.Instance.playerData.HighScore = BitConverter.ToInt32(list.ToArray(), seek);
            seek += 4;

            Singleton<GameParameter>.Instance.playerData.BuildData = BitConverter.ToInt32(list.ToArray(), seek);
            seek += 4;
            
            for (int i = 0; i < Singleton<GameParameter>.Instance.playerData.OwnPetData.Length; i++)
            {
                Singleton<GameParameter>.Instance.playerData.OwnPetData[i] = BitConverter.ToInt32(list.ToArray(), seek);
                seek += 4;
            }

            Singleton<GameParameter>.Instance.scenarioData.progress_number = BitConverter.ToInt32(list.ToArray(), seek);
            seek += 4;

            // BitConverter throws when seek is past the end, so saves lacking these trailing
            // fields still restore: each missing flag becomes false and seek stays put.
            try
            {
                ObscuredPrefs.SetBool("BicCouponName", BitConverter.ToBoolean(list.ToArray(), seek));
                seek += 1;
            }
            catch (Exception e)
            {
                ObscuredPrefs.SetBool("BicCouponName", false);
            }
            try
            {
                ObscuredPrefs.SetBool("GOOGLEFEATUREDGIFT", BitConverter.ToBoolean(list.ToArray(), seek));
                seek += 1;
            }
            catch (Exception e)
            {
                ObscuredPrefs.SetBool("GOOGLEFEATUREDGIFT", false);
            }

            try
            {
                Singleton<GameParameter>.Instance.playerData.SelectedPetID = BitConverter.ToInt32(list.ToArray(), seek);
                seek += 4;
            }
            catch (Exception e)
            {
                // A missing pet id falls back to SlimeBaby.
                Singleton<GameParameter>.Instance.playerData.SelectedPetID = (int)PetType.SlimeBaby;

            }
            // Each coupon flag reads one byte at the current seek; if the data holds fewer
            // coupons, the trailing ones default to false.
            for (int i = 0; i < Singleton<GameParameter>.Instance.CouponArray.Length; i++)
            { 
                try
                {
                    ObscuredPrefs.SetBool(Singleton<GameParameter>.Instance.CouponArray[i].CouponName, BitConverter.ToBoolean(list.ToArray(), seek));
                    seek += 1;
                }
                catch (Exception e)
                {
                    ObscuredPrefs.SetBool(Singleton<GameParameter>.Instance.CouponArray[i].CouponName, false);
                }
            }
            return true;
        }
        catch (Exception e)
        {
            Debug.LogWarning("Cloud data restoring fail : " + e.Message);
            return false;
        }
    }

    #endregion
}
