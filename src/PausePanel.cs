/*
 * Pause menu panel: Show pushes its canvas-camera pair to the UI controller, and Close sets the
 * game back to Playing before asking the controller to close the UI.
 */
using UnityEngine;
using UnityEngine.UI;

public class PausePanel : MonoBehaviour {

    public UI_CanvasCameraPair pair;
    public Button ExitWithSaveButton;

    void Awake() {
        pair = GetComponent<UI_CanvasCameraPair>();
    }

    // Use this for initialization
    void Start() {
        // Exit-with-save is disabled in hard mode, checked once at Start.
        ExitWithSaveButton.interactable = !Singleton<GameParameter>.Instance.HardModeStarted;
    }

    public void Show() {
        Singleton<UIController>.Instance.AddUI(pair);
    }

    public void Close() {
        Singleton<PlayManager>.Instance.gameState = GameState.Playing;
        Singleton<UIController>.Instance.CloseUI();
    }
}
