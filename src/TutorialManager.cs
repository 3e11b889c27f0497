/*
 * Tutorial scene controller: plays the event music, toggles the exit message box with Escape, and
 * shows that box from the close button.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class TutorialManager : MonoBehaviour
{
    public MessageBoxPanel messageBoxPanel;
    public GuideBox leftRotateButtonGuide;
    
    void Start()
    {
        AudioManager.Instance.PlayBGM(BGMType.Event, false);
    }

    void Update()
    {
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            if (messageBoxPanel.gameObject.activeSelf == true)
            {
                messageBoxPanel.Close();
            }
            else
            {
                messageBoxPanel.Show();
            }
        }
    }
    
    public void OnCloseButtonClick()
    {
        messageBoxPanel.Show();
    }

    public void OnExitTutorial()
    {
        // A tutorial entered from game start clears the flag and continues into the Game scene;
        // otherwise exit returns to the Lobby.
        if(GameParameter.Instance.StartGameWithTutorial)
        {
            GameParameter.Instance.StartGameWithTutorial = false;
            SceneManager.LoadScene("Game");
        }
        else
        {
            SceneManager.LoadScene("Lobby");
        }
    }
}
