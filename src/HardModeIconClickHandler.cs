/*
 * When clicked, shows this icon's sprite in the explain panel together with the text looked up by
 * DesctionTextId.
 */
using UnityEngine;
using UnityEngine.UI;

public class HardModeIconClickHandler : MonoBehaviour
{
    public Sprite sprite;
    public string DesctionTextId;
    public void OnClick()
    {
        string TextString = Singleton<TextDataManager>.Instance.GetText(this.DesctionTextId);

        Singleton<ExplainPanel>.Instance.ShowTextWithImage(sprite , TextString , false);
    }
}
