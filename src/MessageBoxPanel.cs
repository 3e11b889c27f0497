using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A yes/no box: the OK and Cancel buttons report true or false to ResultCallback and close it.
/// </summary>
public class MessageBoxPanel : MonoBehaviour
{
    public Text ContentText;

    public System.Action<bool> ResultCallback;

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }

    // OK button
    public void OnOK()
    {
        Close();

        if (ResultCallback != null)
            ResultCallback(true);
    }

    // Cancel button
    public void OnCancel()
    {
        Close();

        if (ResultCallback != null)
            ResultCallback(false);
    }
}
