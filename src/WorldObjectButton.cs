/*
 * Makes a 2D collider clickable. Releasing the mouse over it invokes OnClick unless the pointer is
 * over UI, then blocks later clicks unless UseAlwayClickable is set.
 */
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(Collider2D))]
public class WorldObjectButton : MonoBehaviour
{
	public UnityEvent OnClick;

	public bool UseAlwayClickable = false;
	public bool EnableClick = true;

    private void OnMouseUpAsButton()
    {
        if (OnClick!=null)
        {
        if (!UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(0) && EnableClick) {
			EnableClick = false;
            OnClick.Invoke();
			if (UseAlwayClickable)
			{
			EnableClick = true;
			}
		}
			}
    }
}
