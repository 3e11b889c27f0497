/*
 * Quits the application through Application.Quit when OnExitGame is called.
 */
using UnityEngine;

public class ExitPanel : MonoBehaviour
{
    public void OnExitGame()
    {
        Application.Quit();
    }
}
