/*
 * Keeps one run's state (score, board, next block, mana, item costs, intruder, silence and player
 * health) as anti-cheat obscured values in one serializable object, so the run can be stored and
 * restored whole.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// The saved run: PlayManager fills it in SaveGame and reads it back in LoadSavedGameData, and
/// GameParameter writes and reads it in ObscuredPrefs.
/// </summary>
[Serializable]
public class PlayData
{
    /// <summary>
    /// Every scalar field starts at zero or false, so a new object holds no saved progress.
    /// </summary>
    public ObscuredInt SavedScore = 0;

    /// <summary>
    /// The arrays have no initializer, so they stay null until a save fills them.
    /// </summary>
    public ObscuredInt[] CellData;
    public ObscuredInt[] StoneCellData;
    public ObscuredInt IceCellData = 0;
    public ObscuredInt[] NextCellData;

    public ObscuredFloat SavedMana = 0f;
    public ObscuredInt SavedItemUpgraderCost = 0;
    public ObscuredInt SavedItemPotionCost = 0;
    public ObscuredInt EarnedCoin = 0;

    public ObscuredInt CurrentPetID = 0;
    public ObscuredInt CurrentIntruderPetID = 0;
    public ObscuredInt NextIntruderID = 0;
    public ObscuredInt CurrentIntruderHP = 0;
    public ObscuredInt CurrentIntruderSkillCoolTime = 0;
    public ObscuredInt CurrentIntruderLevel = 0;

    public ObscuredFloat ManaReduceAmount = 0f;
    public ObscuredInt SilencedSkillData = 0;
    public ObscuredInt SilenceDuration = 0;

    public ObscuredInt PlayerInitHP = 0;
    public ObscuredInt PlayerCurrentHP = 0;
    public ObscuredInt AttackGageAmount = 0;
    public ObscuredInt AttackBlock = 0;
    public ObscuredBool ShieldCreated = false;

    public ObscuredBool AdWatched = false;
}
