/*
 * Keeps a stack of menu items in which only the top item is shown. AddUI hides the current top and
 * pushes the new item, Back pops back down, and the back button is visible only while more than
 * the root is stacked. OnMenuStackChanged reports the new top after each change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MenuNavigationBarController : MonoBehaviour
{

    public Button backButton;
    public Button closeButton;

    public bool UseBackToFirstOnDisable;

    /// <summary>
    /// 닫기 버튼을 누르는 경우 발동
    /// </summary>
    public Action OnClose;

    /// <summary>
    /// 메뉴 스택 변경 시
    /// </summary>
    public Action<MenuUIItem> OnMenuStackChanged;

    Stack<MenuUIItem> menuItemStack = new Stack<MenuUIItem>();

    public void Close()
    {
        if (OnClose != null)
        {
            OnClose();
        }

        Singleton<UIController>.Instance.CloseUI();
    }

    public void Back(bool _changeEventCall)
    {
        // The root item is never popped, so Back on a one-item stack only raises the event.
        if (menuItemStack.Count > 1)
        {
            menuItemStack.Peek().Hide();
            menuItemStack.Pop();
            menuItemStack.Peek().Show();

            if (menuItemStack.Count <= 1)
            {
                backButton.gameObject.SetActive(false);
            }
        }

        // Peek needs a non-empty stack, so raising the event assumes a root item has been added.
        if (_changeEventCall == true && OnMenuStackChanged != null) OnMenuStackChanged(menuItemStack.Peek());
    }

    public void Back()
    {
        Back(true);
    }

    public void AddUI(MenuUIItem item)
    {
        if (menuItemStack.Count > 0) menuItemStack.Peek().Hide();

        menuItemStack.Push(item);
        item.Show();

        if (menuItemStack.Count > 1)
        {
            backButton.gameObject.SetActive(true);
        }

        if(OnMenuStackChanged != null) OnMenuStackChanged(menuItemStack.Peek());
    }

    public void OnBackButtonPressed()
    {
        if (menuItemStack.Count <= 1)
        {
            Close();
        }
        else
        {
            Back();
        }
    }

    public void First()
    {
        // Pops with events suppressed and then reports the root once below, so a three-item stack
        // raises one event, not two.
        while (menuItemStack.Count > 1)
        {
            Back(false);
        }

        if (OnMenuStackChanged != null) OnMenuStackChanged(menuItemStack.Peek());
    }

    void OnDisable()
    {
        if(UseBackToFirstOnDisable)
        {
            First();
        }
    }

    public int Count()
    {
        return menuItemStack.Count;
    }
}
