/*
 * Skill description panel. Each enable hides every description panel, shows the intro text and
 * button guide, and sets the initial description. OnButtonClick(index) hides those, shows only
 * DescPanels[index] and shows the text for SkillDescIds[index]; index 1 leaves panel 1 active and
 * the rest hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_SkillDescPanelController : MonoBehaviour
{
    public Button[] SkillButtons;
    public GameObject[] DescPanels;
    public string[] SkillDescIds;

    public GameObject InfoTextObj;
    public GameObject ButtonGuideObj;

    public Text DescText;
    public string InitDescTextId;

    void OnEnable()
    {
        Init();
    }

    void Init()
    {
        foreach(var panel in DescPanels)
        {
            panel.gameObject.SetActive(false);
        }

        DescText.text = Singleton<TextDataManager>.Instance.GetText(InitDescTextId);

        InfoTextObj.SetActive(true);
        ButtonGuideObj.SetActive(true);
    }

    public void OnButtonClick(int index)
    {
        InfoTextObj.SetActive(false);
        ButtonGuideObj.SetActive(false);

        for (int i = 0; i < DescPanels.Length; i++)
        {
            DescPanels[i].gameObject.SetActive( i == index);
        }

        DescText.text = Singleton<TextDataManager>.Instance.GetText(SkillDescIds[index]);
    }
}
