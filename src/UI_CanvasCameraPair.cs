/*
 * One screen, made of a canvas and a camera that are switched together under UIController. Show
 * turns both on and marks the pair open, and Show(int) also sets the camera depth. Hide turns both
 * off and completes tweens on the canvas's first child. Close does the same and raises
 * OnCloseEvent, but only for non-default pairs. OnAdded and OnCloseEvent are plain delegates that
 * components such as UI_WindowTweener subscribe to.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class UI_CanvasCameraPair : MonoBehaviour
{
    public Camera PairCamera;

    public Canvas PairCanvas;
    public string PairKey = string.Empty;

    public bool Default;

    public bool IsCannotBack;


    public Action OnAdded;
    public UnityEvent OnCancelRequest;
    public Action OnCloseEvent;
    private bool Closed = true;
    // Start is called before the first frame update
    void Start()
    {

    }

    public void OnCanCamAdded()
	{
        if (OnAdded != null)
		{
            OnAdded();
		}

	}

    public bool IsClosed()
	{
        return Closed;
	}

    /// <summary>
    /// Returns true only when OnCancelRequest has no Inspector-assigned listeners. Otherwise it
    /// invokes them and returns false, leaving the close to them. GetPersistentEventCount ignores
    /// listeners added from code.
    /// </summary>
    public bool RequestClose()
	{
        if (OnCancelRequest.GetPersistentEventCount()>0)
		{
            OnCancelRequest.Invoke();
        }
        else
		{
            return true;
		}

        return false;
	}
    public void Close()
	{
        if (!Default)
        {
            PairCanvas.gameObject.SetActive(false);
            PairCamera.gameObject.SetActive(false);
            // Requires the canvas to have at least one child.
            PairCanvas.transform.GetChild(0).DOComplete();
            Closed = true;

            if (OnCloseEvent != null)
                OnCloseEvent();
        }
	}

    public void Show()
	{
        PairCanvas.gameObject.SetActive(true);
        PairCamera.gameObject.SetActive(true);
        Closed = false;
	}


    public void Show(int depth)
	{
        Show();
        PairCamera.depth = depth;

	}

    public void Hide()
    {
        PairCanvas.gameObject.SetActive(false);
        PairCamera.gameObject.SetActive(false);
        PairCanvas.transform.GetChild(0).DOComplete();
    }
}
