/*
 * One selectable level-up choice: when clicked, it shows the explanation text looked up by its key
 * and passes its skill type to the callback the panel assigned.
 */
using UnityEngine;
using UnityEngine.UI;

public enum LevelUpSkillType
{
    /// <summary>
    /// At -1, None stays outside the 0-based indexes the panel uses for images and text keys.
    /// </summary>
    None = -1,
    IncreaseAttackPoint,
    IncreaseMaxMana,
    RecoverMana,
    IncreaseEffectiveRecoverChance,
    AbsorbManaBuff,
    Max
}

public class LevelUpItem : MonoBehaviour {

    public LevelUpSkillType type;

    public string explain_id;

    public Text explainText;
    public Image SkillImage;

    public SelectButton selectButton;

    public System.Action<LevelUpSkillType> clickCallback;

    private void Awake()
    {
        selectButton = GetComponent<SelectButton>();
    }

    public void OnClickItem()
    {
        explainText.text = Singleton<TextDataManager>.Instance.GetText(explain_id);
        if(clickCallback != null)
        {
            clickCallback(type);
        }
    }
}
