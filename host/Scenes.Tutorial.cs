/*
 * Builds the tutorial scene: a main camera, an event system and one canvas holding a close button,
 * a twinkling guide box and a message panel that asks whether to leave. All of these controls are
 * wired by method name to a single TutorialManager.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class Scenes {
    // ---- Tutorial ----

    static void Tutorial() {
        Add<Camera>("Main Camera").tag = "MainCamera";
        Add<EventSystem>("EventSystem");
        var canvas = Obj("TutorialCanvas", null, true, typeof(Canvas), typeof(GraphicRaycaster)).transform;
        var manager = Add<TutorialManager>("TutorialManager");
        Button("CloseButton", canvas, manager, "OnCloseButtonClick");
        manager.leftRotateButtonGuide = Obj("LeftRotateButtonGuide", canvas, true, typeof(Image), typeof(GuideBox)).GetComponent<GuideBox>();
        (manager.leftRotateButtonGuide.boxImage, manager.leftRotateButtonGuide.IsTwinkle) = (manager.leftRotateButtonGuide.GetComponent<Image>(), true);
        manager.messageBoxPanel = Obj("MessageBoxPanel", canvas, false, typeof(Image), typeof(MessageBoxPanel)).GetComponent<MessageBoxPanel>();
        manager.messageBoxPanel.ContentText = Label("ContentText", manager.messageBoxPanel.transform, "Leave the tutorial?");
        var ok = Button("OKButton", manager.messageBoxPanel.transform, manager.messageBoxPanel, "OnOK");
        // Besides whatever the Button helper wired to OK, this adds the manager's OnExitTutorial
        // as a further persistent listener, so the same click reaches both the panel and the
        // manager.
        ok.onClick.AddPersistentListener(manager, "OnExitTutorial");
        Button("CancelButton", manager.messageBoxPanel.transform, manager.messageBoxPanel, "OnCancel");
    }
}
