/*
 * Turns a mouse click on this object's collider into the OnClick event, ignoring it over UI,
 * outside the Playing state, or within five seconds of the last accepted click.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class GameObjectClick : MonoBehaviour
{
    public UnityEvent OnClick;
    private bool Clicked = false;

    void OnMouseUpAsButton()
    {
        if(OnClick != null && !EventSystem.current.IsPointerOverGameObject(0) && !Clicked && Singleton<LobbyManager>.Instance.gameState == GameState.Playing)
        {
            Clicked = true;
            Invoke("ClickWait", 5f);
            OnClick.Invoke();
            
        }
    }

    void ClickWait()
    {
        Clicked = false;
    }
}
