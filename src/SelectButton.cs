/*
 * Radio-style button: clicking it focuses this button and unfocuses every other SelectButton with
 * the same GroupNumber, shown by enabling FocusImage.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class SelectButton : MonoBehaviour
{

    public Image FocusImage;

    public bool pressed = false;

    public int GroupNumber;

    Button button;

    void Start()
    {
        button = GetComponent<Button>();
        button.onClick.AddListener(OnButtonClick);

        SetFocus(false);
    }

    public void SetFocus(bool focused)
    {
        FocusImage.enabled = focused;
        pressed = focused;
    }

    public bool GetFocused()
    {
        return pressed;
    }

    public void OnButtonClick()
    {
        // Scans the whole scene on each click; FindObjectsOfType returns only active objects, so
        // inactive group members keep their focus state.
        SelectButton[] buttons = GameObject.FindObjectsOfType<SelectButton>();

        for (int i = 0; i < buttons.Length; i++)
        {
            if (buttons[i].GroupNumber == this.GroupNumber)
            {
                buttons[i].SetFocus((buttons[i] == this));
            }
        }
    }
}
