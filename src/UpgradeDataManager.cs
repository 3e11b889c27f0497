/*
 * In Awake, unless hard mode has started, applies building bonuses from the player's data.
 * Building 2 raises VendingMachineBonus, and building 7 sets HasDrangonsLairBonus. Building 8
 * raises the combo entries of buildingBonus and the other bonuses, and building 1 adds those combo
 * entries to PlayManager's combo coin rewards. Building 8 is checked before building 1, so its
 * increments reach the rewards. The two properties recompute mana values on every read, again
 * ignoring buildings in hard mode.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using com.adjust.sdk;
using UnityEngine;

public class UpgradeDataManager : Singleton<UpgradeDataManager>
{
    public int[] buildingBonus;

    public bool HasDrangonsLairBonus;

    [SerializeField]
    int AddManaGenValue = 1;

    [SerializeField]
    float DefaultManaPotionFillAmount = 30f;

    [SerializeField]
    float AddManaPotionFillAmount = 10f;

    public float VendingMachineBonus = 1f;
    public float MineBonus = 0.02f;

    public float DragonLairFillMana = 10f;
    public int DragonLairEarnGold = 10;
	private void Awake()
	{
        if (GameParameter.Instance.HardModeStarted)
            return;

        if (GameParameter.Instance.playerData.IsBuilt(2))
        {
            VendingMachineBonus = 1.02f;
        }

        HasDrangonsLairBonus = GameParameter.Instance.playerData.IsBuilt(7);
        if (GameParameter.Instance.playerData.IsBuilt(8))
        {
            // buildingBonus needs at least five entries; indexes 2, 3 and 4 feed the Good, Great
            // and Wow rewards below.
            buildingBonus[2] += 2;
            buildingBonus[3] += 5;
            buildingBonus[4] += 8;
            // Replaces the 1.02 set for building 2 when both are built.
            VendingMachineBonus = 1.04f;
            MineBonus = 0.04f;
            DragonLairEarnGold += 2;
        }

        if (GameParameter.Instance.playerData.IsBuilt(1))
        {

            // Adds to the combo manager's current values, so the rewards rise again each time
            // Awake runs.
            PlayManager.Instance.comboManager.GoodBonusCoinAmount += buildingBonus[2];
            PlayManager.Instance.comboManager.GreatBonusCoinAmount += buildingBonus[3];
            PlayManager.Instance.comboManager.WowBonusCoinAmount += buildingBonus[4];
        }

    }


    public int AddManaGenerationAmount
    {
        get
        {
            if (!GameParameter.Instance.HardModeStarted && GameParameter.Instance.playerData.IsBuilt(5))
            {
                return AddManaGenValue;
            }

            return 0;
        }
    }

    /// <summary>
    /// With building 6, e.g. 30 plus 10 gives 40; the setter sets that total, moving the base by the
    /// difference.
    /// </summary>
    public float ManaPotionGenerationPoint
    {
        get
        {
            if (!GameParameter.Instance.HardModeStarted && GameParameter.Instance.playerData.IsBuilt(6))
            {
                return DefaultManaPotionFillAmount + AddManaPotionFillAmount;
            }

            return DefaultManaPotionFillAmount;
        }
        set
        {
            // Without building 6, or in hard mode, the getter is the base alone, so the base
            // becomes the assigned value itself.
            DefaultManaPotionFillAmount += value - ManaPotionGenerationPoint;
        }
    }
}
