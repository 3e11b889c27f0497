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
            int i = 0;
            i= 0;
        // Clicks stay disabled after the first unless UseAlwayClickable re-enables them.
        if (!UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(i) && EnableClick) {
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
