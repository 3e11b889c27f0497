/*
 * Closes a dialog through its window tweener when a click hits only this object. Clicks count only
 * after the appear tween has finished, which also shows the touch-to-close text. They stop
 * counting, and the text hides again, whenever the component is disabled. Clicks are checked only
 * while its pair is the top of UIController's stack.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using DG.Tweening;

public class UI_DialogCloser : MonoBehaviour
{
	public GraphicRaycaster gr;

	public UI_WindowTweener UITweener;
	public UI_CanvasCameraPair pair;

	public Text TouchToCloseText;
	PointerEventData ped;
	bool Closeable = false;
    // Start is called before the first frame update
    void Awake()
	{
		ped = new PointerEventData(null);
		UITweener.OnAppearComplete+= ()=> 
		{
			TouchToCloseText.gameObject.SetActive(true);
			Closeable = true;
		};
	}

	void OnDisable()
	{
		Closeable = false;
		TouchToCloseText.gameObject.SetActive(false);
	}

    // Update is called once per frame
    void Update()
    {
		if (Closeable)
		{
			if (pair == UIController.Instance.Peek() && Input.GetMouseButtonDown(0))
			{
				ped.position = Input.mousePosition;

				List<RaycastResult> hitResults = new List<RaycastResult>();
				gr.Raycast(ped, hitResults);
				bool doClose = false;

				// A single hit that is this object means no other graphic lay under the pointer.
				if (hitResults.Count == 1) //닫기버튼 외에 다른 무엇과도 충돌되지 않았다.
				{
					foreach (RaycastResult res in hitResults)
					{
						if (res.gameObject == gameObject)
						{
							doClose = true;
							break;
						}
					}
				}

				if (doClose)
				{
					UITweener.Close();
				}
			}
		}
    }
}
