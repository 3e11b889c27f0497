using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DialogPanelManager : Singleton<DialogPanelManager>
{
    private BaseDialogPanelBehaviour curPanel;
    /// <summary>
    /// DialogueManager 입니다.
    /// </summary>
    public DialogueManager dialogueManager;

    /// <summary>
    /// 다이얼로그의 정보를 담고 있는 Stack 입니다.
    /// </summary>
    public Stack<BaseDialogPanelBehaviour> panelStack = new Stack<BaseDialogPanelBehaviour>();

    /// <summary>
    /// 팝업 창 활성화 여부를 판단하는 메소드 입니다.
    /// </summary>
    public bool IsPanelShowing
    {
        get
        {
            // An empty or null stack both mean that no panel is showing.
            if (panelStack == null) return false;

            return panelStack.Count > 0;
        }
    }
}
