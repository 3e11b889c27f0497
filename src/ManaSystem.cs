using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the player's mana, kept between 0 and InitMaxMana, and shows it on the gauge image.
/// </summary>
public class ManaSystem : Singleton<ManaSystem>
{
    public Image ManaGageImage;

    public float InitMana = 0f;
    public float InitMaxMana = 100f;
    public float InitManaGeneration = 5f;

    public float ManaGeneration;

    ObscuredFloat mana = 0f;

    public float Mana
    {
        get { return mana; }
    }

    public bool IsFull
    {
        get { return mana >= InitMaxMana; }
    }

    void Awake()
    {
        ManaGeneration = InitManaGeneration;
    }

    /// <summary>
    /// Clamps the value to 0..InitMaxMana and updates the gauge.
    /// </summary>
    public void SetMana(float value)
    {
        mana = Mathf.Clamp(value, 0f, InitMaxMana);
        ManaGageImage.fillAmount = mana / InitMaxMana;
    }

    public void FillMana(float amount)
    {
        SetMana(mana + amount);
    }

    /// <summary>
    /// Without IsForced nothing is used when mana is short of the amount; with it, mana runs down
    /// to 0 at most.
    /// </summary>
    public void UseMana(float amount, bool IsForced = false)
    {
        if (!IsForced && !IsManaEnough(amount))
            return;

        SetMana(mana - amount);
    }

    /// <summary>
    /// Adds ManaGeneration plus the building bonus from UpgradeDataManager.
    /// </summary>
    public void GenerateMana()
    {
        FillMana(ManaGeneration + Singleton<UpgradeDataManager>.Instance.AddManaGenerationAmount);
    }

    public bool IsManaEnough(float cost)
    {
        return mana >= cost;
    }
}
