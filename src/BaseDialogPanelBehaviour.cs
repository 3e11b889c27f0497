/*
 * Base for popup dialogs. Show pushes the panel onto the DialogPanelManager stack, activates it,
 * slides Dialog in from x -5 and fades in the background Image. Close pops the stack and slides
 * Dialog toward x 5. After 0.3 seconds DisableObject recenters Dialog, stops the fade, removes the
 * iTween and lets the event manager check scenarios before hiding. Slide coordinates depend on the
 * render mode of the canvas found in Awake.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BaseDialogPanelBehaviour : MonoBehaviour
{
    public GameObject Dialog;
    public Canvas canvas;

    public Color BackgroundColor = Color.black;

    public bool UseMovingOnShow = true; // if this option is true, Panel moves from out of screen x=-5
    public bool UseMovingOnClose = true; // if this option is true, Panel moves to out of screen x=5

    public bool UseDialogStack = true;

    void Awake()
    {
        // Tries the UI canvas, then the tutorial canvas. If a lookup fails, GameObject.Find
        // returns null, GetComponent throws, and the catch leaves canvas with its inspector value.
        try {
            canvas = GameObject.Find("UICanvas").GetComponent<Canvas>();
        } catch {
            try {
                canvas = GameObject.Find("TutorialCanvas").GetComponent<Canvas>();
            }
            catch {
            }
        }
    }

    public virtual void Show()
    {
        if (UseDialogStack)
        {
            // Showing the panel that is already on top returns early, so a repeated tap does not
            // push it twice.
            if(Singleton<DialogPanelManager>.Instance.panelStack.Count > 0 && Singleton<DialogPanelManager>.Instance.panelStack.Peek() == this)
            {
                return;
            }
            Singleton<DialogPanelManager>.Instance.panelStack.Push(this);
        }
        Singleton<AudioManager>.Instance.PlaySFX(SFXType.UI_BUTTON_PRESSED);
        this.gameObject.SetActive(true);

        if (UseMovingOnShow)
        {
            if (canvas.renderMode == RenderMode.ScreenSpaceOverlay)
            {
                // In overlay mode positions are screen pixels, so world x -5 goes through the main
                // camera; camera mode uses world units directly.
                iTween.MoveFrom(Dialog, Camera.main.WorldToScreenPoint(new Vector3(-5, 0, 0)), 1f);
            }
            else if (canvas.renderMode == RenderMode.ScreenSpaceCamera)
            {
                iTween.MoveFrom(Dialog, new Vector3(-5, 0, 0), 1f);
            }
        }

        GetComponent<Image>().color = BackgroundColor;
        StartCoroutine(Fade(true, .3f));
    }

    public virtual void Close()
    {
        if (UseDialogStack)
        {
            Singleton<DialogPanelManager>.Instance.panelStack.Pop();
        }
        Singleton<AudioManager>.Instance.PlaySFX(SFXType.UI_BUTTON_PRESSED);

        if (UseMovingOnClose)
        {
            if (canvas.renderMode == RenderMode.ScreenSpaceOverlay)
            {
                iTween.MoveTo(Dialog, Camera.main.WorldToScreenPoint(new Vector3(5, 0, 0)), 1f);
            }
            else if(canvas.renderMode == RenderMode.ScreenSpaceCamera)
            {
                iTween.MoveTo(Dialog, new Vector3(5, 0, 0), 1f);
            }
        }

        // DisableObject runs after 0.3 seconds, before the 1 second slide ends. It removes the
        // iTween and recenters Dialog so the next Show slides in from a known spot.
        Invoke("DisableObject", .3f);
    }

    protected virtual void DisableObject()
    {
        if (canvas.renderMode == RenderMode.ScreenSpaceOverlay)
        {
            Dialog.transform.position = Camera.main.WorldToScreenPoint(new Vector3(0, 0, 0));
        }
        else if (canvas.renderMode == RenderMode.ScreenSpaceCamera)
        {
            Dialog.transform.position = Vector3.zero;
        }

        StopAllCoroutines();
        Destroy(Dialog.gameObject.GetComponent<iTween>());

        if(Singleton<GameEventManager>.Instance != null)
            Singleton<GameEventManager>.Instance.CheckAndPlayScenario();

        gameObject.SetActive(false);
    }

    IEnumerator Fade(bool isIn, float time)
    {
        float deltaTime = 0;
        float alpha = BackgroundColor.a;

        if (GetComponent<Image>() != null)
        {
            Image img = GetComponent<Image>();

            while (deltaTime < time)
            {
                deltaTime += Time.deltaTime;
                if (isIn)
                {
                    img.color = new Color(BackgroundColor.r, BackgroundColor.g, BackgroundColor.b, (deltaTime) / time * alpha);
                }
                else
                {
                    img.color = new Color(BackgroundColor.r, BackgroundColor.g, BackgroundColor.b, 1 - (deltaTime) / time * alpha);
                }
                yield return new WaitForEndOfFrame();
            }
            // With alpha 0.8 and time 0.3, the fade-in alpha is 0.4 at 0.15 seconds. This final
            // step snaps it to exactly 0.8.
            if(isIn)
                img.color = new Color(BackgroundColor.r, BackgroundColor.g, BackgroundColor.b, alpha);
            else
                img.color = new Color(BackgroundColor.r, BackgroundColor.g, BackgroundColor.b, 0);
        }
    }
}
