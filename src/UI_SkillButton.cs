/*
 * Controls a skill button's look and state. Lock greys the skill icon, cost icon and cost text,
 * disables the button and shows the locker with an optional turn-count text. Unlock restores the
 * colour and input and hides the locker. SetInteractable switches input without touching the
 * locker. Focus plays the animator state "ItemFocusAni" and can schedule a return to "Idle".
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using DG.Tweening;

[RequireComponent(typeof(Button))]
public class UI_SkillButton : MonoBehaviour
{
    [Header("UI Elements")]
    private Button button;
    public Image BackgroundImage;
    public Image SkillIconImage;
    public Image CostTypeImage;
    public Text CostText;
    public Animator anim;
    public Image LockerImage;
    public Text LockText;
    bool IsFocused;
    /// <summary>
    /// Reads the button's interactable state, so a button turned off by SetInteractable also
    /// reports as locked.
    /// </summary>
    public bool IsLock => !button.IsInteractable();

    private void Awake()
    {
        button = GetComponent<Button>();
    }

    void Start()
    {
        // Starts every button in the Idle animation.
        UnsetFocus();
    }

    public void Lock(bool UseLockCountText)
    {
        UpdateGhrapicColor(Color.gray);
        button.interactable = false;

        LockerImage.gameObject.SetActive(true);
        LockText.gameObject.SetActive(UseLockCountText);
    }

    public void SetLockingTurnText(int count)
    {
        LockText.text = count.ToString();
    }

    public void Unlock()
    {
        UpdateGhrapicColor(Color.white);
        button.interactable = true;
        LockerImage.gameObject.SetActive(false);
    }

    void UpdateGhrapicColor(Color _color)
    {
        SkillIconImage.color = _color;
        CostTypeImage.color = _color;
        CostText.color = _color;
    }
    public void SetCostText(int amount)
    {
        CostText.text = amount.ToString();
    }

    /// <summary>
    /// Unlike Lock, this leaves the locker image as it is, and a locked button stays off.
    /// </summary>
    public void SetInteractable(bool _interactable)
    {
        // Example: SetInteractable(true) while the locker is active becomes false, so the colours
        // go grey.
        _interactable &= !LockerImage.gameObject.activeSelf;
        button.interactable = _interactable;
        UpdateGhrapicColor(_interactable ? Color.white : Color.gray);
    }

    public void SetFocus(float duration = 0f)
    {
        anim.Play("ItemFocusAni");
        IsFocused = true;

        if (duration > 0f)
        {
            // Earlier pending calls are not cancelled here, so each one still runs UnsetFocus when
            // its time comes.
            Invoke(nameof(UnsetFocus), duration);
        }
    }


    public void UnsetFocus()
    {
        anim.Play("Idle");
        IsFocused = false;
    }


    public bool GetIsFocused()
    {
        return IsFocused;
    }
}
