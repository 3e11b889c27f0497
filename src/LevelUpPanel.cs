/*
 * Offers three distinct random level-up skills, lets the player pick and confirm one, and applies
 * its effect to the player's stats. Show opens the panel through UIController and resets the
 * refresh cost to 10. Each paid refresh redraws the skills and raises the cost by 10.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;

public class LevelUpPanel : MonoBehaviour {

    public UI_CanvasCameraPair pair;

    public ObscuredInt RefreshSkillCost = 10;

    public float[] SkillChance;
    public Sprite[] SkillImages;

    public LevelUpItem[] items;

    public Text RefreshSkillCostText;
    public Text ExplainText;

    public LevelUpSkillType SelectedType;
    public Button ConfirmButton;

    public AbsorbManaBuff absorbManaBuff;

    private void Awake()
    {
        pair = GetComponent<UI_CanvasCameraPair>();
    }

    public void Show()
    {
        Singleton<UIController>.Instance.AddUI(pair);
        RefreshSkillCost = 10;
        RefreshSkillCostText.text = RefreshSkillCost.ToString();
        RandomSkill();
    }

    /// <summary>
    /// Clears any selection and disables Confirm until OnSelectSkill runs.
    /// </summary>
    public void RandomSkill()
    {
        int[] indexes = new int[3];
        SelectedType = LevelUpSkillType.None;

        for(int i = 0; i < indexes.Length; i++)
        {
            bool SameSkill = false;
            int skillIndex = RandomChance.Choose(SkillChance, 0);

            for (int k = 0; k < i; k++)
            {
                if (indexes[k] == skillIndex)
                {
                    SameSkill = true;
                    break;
                }
            }

            // A duplicate repeats the draw for the same slot, so the loop ends only once three
            // distinct indexes have come up.
            if (SameSkill)
            {
                i--;
            }
            else
            {
                indexes[i] = skillIndex;

                // The drawn index is used as the enum value, the text key suffix and the
                // SkillImages index, so all three must line up; index 2 gives RecoverMana,
                // "UI_LV_SKILL_2" and SkillImages[2].
                items[i].type = (LevelUpSkillType)skillIndex;
                items[i].explain_id = "UI_LV_SKILL_" + skillIndex;
                items[i].SkillImage.sprite = SkillImages[skillIndex];
                items[i].selectButton.SetFocus(false);
                items[i].clickCallback = OnSelectSkill;

                ExplainText.text = string.Empty;
            }

        }

        ConfirmButton.interactable = false;
    }

    public void OnSelectSkill(LevelUpSkillType type)
    {
        this.SelectedType = type;
        ConfirmButton.interactable = true;
    }

    public void ConfirmSkill()
    {
        if(SelectedType == LevelUpSkillType.IncreaseAttackPoint)
        {
            Singleton<PlayManager>.Instance.bonusBaseAttackPoint += 10;
            Singleton<PlayManager>.Instance.UpdateAttackPointText();

        }
        else if(SelectedType == LevelUpSkillType.IncreaseMaxMana)
        {
            Singleton<ManaSystem>.Instance.InitMaxMana += 5;

        }
        else if(SelectedType == LevelUpSkillType.RecoverMana)
        {
            // Refills half of the max mana, so 30 max gives 15.
            Singleton<ManaSystem>.Instance.FillMana(Singleton<ManaSystem>.Instance.InitMaxMana / 2f);

        }
        else if(SelectedType == LevelUpSkillType.IncreaseEffectiveRecoverChance)
        {
            Singleton<PlayManager>.Instance.EffectiveManaRecoverChance += 0.5f;

        }
        else if(SelectedType == LevelUpSkillType.AbsorbManaBuff)
        {
            absorbManaBuff.StartBuff();
        }

        Close();
    }

    public void Close()
    {
        Singleton<UIController>.Instance.CloseUI();
    }

    public void OnRefreshSkill()
    {
        // A refresh is allowed when diamonds exactly equal the cost. With 25 diamonds, the first
        // refresh costs 10 and leaves 15; the second costs 20 and shows the dialog instead.
        if(Singleton<PlayManager>.Instance.Diamond - RefreshSkillCost >= 0)
        {
            Singleton<PlayManager>.Instance.Diamond -= RefreshSkillCost;
            RandomSkill();
            RefreshSkillCost += 10;
            RefreshSkillCostText.text = RefreshSkillCost.ToString();
        }
        else
        {
            Singleton<GameUI>.Instance.ShowDialog(Singleton<TextDataManager>.Instance.GetText("UI_TEXT_NOT_ENOUGH_DIAMOND"), 3.0f);
        }
    }

}
