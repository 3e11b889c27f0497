/*
 * Manages screens made of UI_CanvasCameraPair components. Awake gathers every pair in the scene
 * into a dictionary by PairKey and takes a Default-flagged pair as the main UI; Start then closes
 * all the others. AddUI pushes a pair onto a stack and shows it with a camera depth one above the
 * stack count, and CloseUI pops and closes the top pair. Whether the main UI is hidden or shown
 * again depends on whether the top pair's camera has an enabled AudioListener. Escape and back
 * presses act on the stack top, and ClosingTransition wraps a close in a camera fade.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Com.LuisPedroFonseca.ProCamera2D;
using UnityEngine;
using UnityEngine.Events;

public class UIController : Singleton<UIController>
{
    public static int MinCameraDepth = -1;
    /// <summary>
    /// Filled only in Awake, so a pair created later is never found by FindUI.
    /// </summary>
    private Dictionary<string, UI_CanvasCameraPair> uiPairs = new Dictionary<string, UI_CanvasCameraPair>();

    /// <summary>
    /// Open screens in the order they were added; Escape, back and UI_DialogCloser act on the top
    /// entry.
    /// </summary>
    private Stack<UI_CanvasCameraPair> uiStack = new Stack<UI_CanvasCameraPair>();

    /// <summary>
    /// Stays null when no pair has Default set; ShowMainUI and HideMainUI then only log a warning.
    /// </summary>
    private UI_CanvasCameraPair defaultUI;

    public GameObject MainGameUI;

    public GameObject MenuBar;


    public ProCamera2DTransitionsFX transitionsFx;

    public UI_CanvasCameraPair ExitPair;
    bool OnTransition = false;

    public float transitionDuration = 0.5f;
    private void Awake()
    {
        transitionsFx = FindObjectOfType<ProCamera2DTransitionsFX>();
        if (transitionsFx == null)
        {
            Debug.LogWarning("카메라 트랜지션 효과 오브젝트가 씬에 존재하지 않습니다.");
        }


        UI_CanvasCameraPair[] pairs = FindObjectsOfType<UI_CanvasCameraPair>();

        foreach (var pair in pairs)
        {
            // Dictionary.Add throws on a repeated key, so each pair in the scene needs a distinct
            // PairKey.
            uiPairs.Add(pair.PairKey, pair);
            // When several pairs are flagged Default, the order FindObjectsOfType returns them in
            // decides which one becomes the main UI.
            if (pair.Default && defaultUI == null)
            {
                defaultUI = pair;
            }
        }
	}

	protected override void Start()
	{
        base.Start();
        foreach (var entry in uiPairs)
        {
            // Default pairs stay visible here; Close also ignores them.
            if (!entry.Value.Default)
            {
                entry.Value.Close();
            }

        }
    }

	public UI_CanvasCameraPair FindUI(string pairKey)
    {
        if (uiPairs.ContainsKey(pairKey))
        {
            return uiPairs[pairKey];
        }

        return null;
    }

    public int GetActiveUICount()
    {
        Debug.Log("활성 UI 개수 = " + uiStack.Count);
        return uiStack.Count;
    }
    public void ChangeUI(string pairKey)
    {
        
    }

    public void ChangeUI(UI_CanvasCameraPair pair)
    {
        ChangeUI(pair.PairKey);
    }

    public void AddUI(string pairKey)
    {
        UI_CanvasCameraPair pair = FindUI(pairKey);
        if (pair != null)
        {
            // A pair already on the stack is ignored, so each pair appears at most once.
            if (!uiStack.Contains(pair)) //추가되어 있지 않은 pair만 처리
            {
            print("캔버스 스택 추가 : " + pairKey);
            // Example: with two screens open, their cameras got depths 1 and 2 when added, and
            // this one gets 2 + 1 = 3, so it renders above them.
            pair.Show(GetActiveUICount() + 1);
            uiStack.Push(pair);
            // OnAdded handlers, such as the window tween, run only after the pair is on the stack.
            pair.OnCanCamAdded();
            // A pair whose camera has an enabled AudioListener hides the main UI and menu bar; a
            // pair without one is shown over them.
            if (pair.PairCamera.GetComponent<AudioListener>() != null && pair.PairCamera.GetComponent<AudioListener>().enabled)
            {
                HideMainUI();
            }
            }
        }
        else
        {
            Debug.LogWarning("UIPair 키를 찾을 수 없습니다 : " + pairKey);
        }
    }

    public void AddUI(UI_CanvasCameraPair pair)
    {
        AddUI(pair.PairKey);
    }

    public void SetGameUIVisible(bool _visible)
    {
        if (MainGameUI != null)
        {
            MainGameUI.gameObject.SetActive(_visible);
        }
        if (MenuBar != null)
        {
            MenuBar.gameObject.SetActive(_visible);
        }
    }

    public UI_CanvasCameraPair Peek()
    {
        // Throws InvalidOperationException when no screen is open, as Stack.Peek does.
        return uiStack.Peek();
    }

    public void CloseUI()
    {
        if (uiStack.Count > 0)
        {
            // Close does nothing for a Default pair, but the pair is still popped.
            uiStack.Peek().Close();
            var closedPair = uiStack.Pop();

            // The main UI returns when the new top's camera has no enabled AudioListener, or when
            // the stack is empty. If the new top has one, the main UI stays hidden.
            if (uiStack.Count > 0 && (uiStack.Peek().PairCamera.GetComponent<AudioListener>() == null || !uiStack.Peek().PairCamera.GetComponent<AudioListener>().enabled))
            {
                ShowMainUI();
            }
            else if (uiStack.Count == 0)
            {
                ShowMainUI();
            }
        }
    }


    public void ClosingTransition(System.Action OnTransitionExit)
    {
        // Without a transition object the callback runs and the close happens at once, with no
        // fade.
        if (transitionsFx == null)
        {
            Debug.LogError("카메라 트랜지션 효과 오브젝트가 씬에 존재하지 않습니다.");
            OnTransitionExit();
            CloseUI();
            return;
        }

        StartCoroutine(ieTransitionUI(OnTransitionExit));
    }

    /// <summary>
    /// The callback and CloseUI run after the exit transition's duration and before the enter
    /// transition starts.
    /// </summary>
    IEnumerator ieTransitionUI(Action OnTransitionExit = null)
    {
        OnTransition = true;

        transitionsFx.BackgroundColorEnter = Color.black;
        transitionsFx.UpdateTransitionsColor();
        transitionsFx.TransitionExit();
        yield return new WaitForSeconds(transitionsFx.DurationExit);
        if (OnTransitionExit != null)
        {
            OnTransitionExit();
        }
        CloseUI();


        transitionsFx.BackgroundColorEnter = Color.black;
        transitionsFx.UpdateTransitionsColor();
        transitionsFx.TransitionEnter();
        yield return new WaitForSeconds(transitionsFx.DurationEnter);



        OnTransition = false;
    }


    public void HideMainUI()
    {
        if (defaultUI != null)
        {
            defaultUI.Hide();
            if (MenuBar != null)
            {
                MenuBar.gameObject.SetActive(false);
            }
            return;
        }

        Debug.LogWarning("메인UI is NULL!!");
    }

    public void CloseAllUI(bool hideMain = true)
    {
        Debug.Log("모든 메인 UI 닫기");

        // The copy fixes the loop count at the number of screens open now, because each CloseUI
        // shrinks the stack.
        UI_CanvasCameraPair[] copyArray = uiStack.ToArray();

        //스택 전부 비우기
        for (int i = 0; i < copyArray.Length; i++)
        {
            CloseUI();
        }
        // Set after the last CloseUI, which shows the main UI again.
        defaultUI.PairCanvas.gameObject.SetActive(!hideMain);
    }

    public void HideAllActiveUI(UI_CanvasCameraPair exception = null)
    {
        // Deactivates only the default canvas and leaves its camera on, unlike HideMainUI, which
        // turns off both.
        defaultUI.PairCanvas.gameObject.SetActive(false);

        if (MenuBar != null)
        {
            MenuBar.gameObject.SetActive(false);
        }

        var copyArray = uiStack.ToArray();


        for (int i = 0; i < copyArray.Length; i++)
        {
            // Matched by reference, so only that exact pair stays visible.
            if (exception != null && exception == copyArray[i])
			{
                continue;
            }

            copyArray[i].Hide();
        }
    }
    public void RestoreHidedUI()
    {
        defaultUI.PairCanvas.gameObject.SetActive(true);

        if (MenuBar != null)
        {
            MenuBar.gameObject.SetActive(true);
        }

        var copyArray = uiStack.ToArray();


        for (int i = 0; i < copyArray.Length; i++)
        {
            // Show without a depth leaves each camera at the depth it was given when added.
            copyArray[i].Show();
        }
    }

    public void ShowMainUI()
    {
        if (defaultUI != null)
        {
            defaultUI.Show();
            if (MenuBar != null)
            {
                MenuBar.gameObject.SetActive(true);
            }
            return;
        }

        Debug.LogWarning("메인UI is NULL!!");
    }


    /// <summary>
    /// When the top screen's canvas contains a MenuNavigationBarController, the back press is
    /// passed to it. Otherwise the top screen is closed, unless it is marked IsCannotBack.
    /// </summary>
    public void BackButtonPressed()
    {
        if (uiStack.Count > 0)
        {
                var bar = uiStack.Peek().PairCanvas.gameObject.GetComponentInChildren<MenuNavigationBarController>();
                    if (bar != null)
                    {
                        bar.OnBackButtonPressed();
                    }
                    else
                    {
                        if (uiStack.Count > 0)
                    {
                        if (uiStack.Peek().IsCannotBack != true)
                            RequestClose();
                    }
                    }
        }
    }


    /// <summary>
    /// Closes the top screen only when its RequestClose returns true, that is, when it has no
    /// persistent OnCancelRequest listeners.
    /// </summary>
    void RequestClose()
	{
        if (uiStack.Count>0)
        {
            if (uiStack.Peek().RequestClose())
            {
                CloseUI();
            }
        }
    }

	private void Update()
	{

        // Escape closes the top dialog panel first; with no screens open it opens the exit
        // screen; otherwise it acts as back.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
         if (Singleton<DialogPanelManager>.Instance != null && Singleton<DialogPanelManager>.Instance.IsPanelShowing)
             Singleton<DialogPanelManager>.Instance.panelStack.Peek().Close();
         else if (uiStack.Count<1)
             {
             // With no screens open and no ExitPair assigned, Escape does nothing.
             if (ExitPair != null)
                    AddUI(ExitPair);
             }
             else
             {
            BackButtonPressed();
             }
        }
	}
}
