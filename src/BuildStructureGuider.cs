/*
 * Walks the player through building the Entrance. Run hides the normal start button, shows a guide
 * box on the build list button, and hooks both button clicks and the build-complete event.
 * Clicking the list moves the guide box to the Entrance build button, and clicking that hides it.
 * The step completes only when the built structure is the Entrance; any other build is ignored.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuildStructureGuider : BaseTutorialActionBehaviour
{
    public Image BuildListButtonGuideBox;
    public Image EnteranceBuildButtonGuideBox;

    public Button BulidListButton;
    public Button EnteranceBuildButton;
    public GameObject NormalStartButton;

    public override void Run(System.Action _OnComplete)
    {
        base.Run(_OnComplete);

        // The handler is removed again when the Entrance is built and the step completes.
        DungeonDataManager.Instance.OnBuildComplete += OnBuildComplete;
        BulidListButton.onClick.AddListener(OnBuildButtonClick);
        EnteranceBuildButton.onClick.AddListener(OnEnteranceBuildClick);

        BuildListButtonGuideBox.gameObject.SetActive(true);
        NormalStartButton.gameObject.SetActive(false);
    }

    void OnBuildButtonClick()
    {
        BuildListButtonGuideBox.gameObject.SetActive(false);
        EnteranceBuildButtonGuideBox.gameObject.SetActive(true);
    }

    void OnEnteranceBuildClick()
    {
        EnteranceBuildButtonGuideBox.gameObject.SetActive(false);
    }

    void OnBuildComplete(Buildings structure)
    {
        if(structure == Buildings.Entrance)
        {
            ContensLocker.UnlockAllInScene();
            NormalStartButton.gameObject.SetActive(true);
            // Listeners are removed before Complete so that a later Run does not attach them
            // twice.
            BulidListButton.onClick.RemoveListener(OnBuildButtonClick);
            EnteranceBuildButton.onClick.RemoveListener(OnEnteranceBuildClick);
            DungeonDataManager.Instance.OnBuildComplete -= OnBuildComplete;

            Complete();
        }
    }
}
