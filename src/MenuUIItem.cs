/*
 * A menu page that a MenuNavigationBarController stacks. On Awake, Default pages push themselves
 * onto their controller and other pages hide. OnEnable notifies parent objects through
 * OnMenuItemEnable.
 */
using System;
using UnityEngine;
using DG.Tweening;

[Serializable]
public class MenuUIItem : MonoBehaviour
{
    public MenuNavigationBarController menuController;


    public bool Default = false;

    /// <summary>
    /// 보여줄 때 tweening으로 보여줄지 여부
    /// </summary>
    public bool UseTweeningOnShow;

    /// <summary>
    /// tweening 애니메이션 길이
    /// </summary>
    public float TweeningDuration = 0.5f;

    void Awake()
    {
        if (Default == false)
        {
            Hide();
        }
        else
        {
            menuController.AddUI(this);
        }
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void Show()
    {
        gameObject.SetActive(true);

        if(UseTweeningOnShow)
        {
            // From plus SetRelative starts the page one rect height above its resting place and
            // eases it back down.
            transform.DOLocalMoveY(GetComponent<RectTransform>().rect.height, TweeningDuration).From().SetRelative(true).SetEase(Ease.InOutBack);
        }
    }

    void OnEnable()
    {
        SendMessageUpwards("OnMenuItemEnable", SendMessageOptions.DontRequireReceiver);
    }
}
