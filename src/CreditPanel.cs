/*
 * Blocks Close for one second after each Show. The flag is reset on closing, so every later Show
 * waits again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CreditPanel : BaseDialogPanelBehaviour
{
    public Button CloseButton;
    bool CanClose = false;
    public override void Show()
    {
        base.Show();
        StartCoroutine(IECanClose());
    }
    private IEnumerator IECanClose()
    {
        yield return new WaitForSeconds(1.0f);
        CanClose = true;
    }

    public override void Close()
    {
        if (CanClose == false)
            return;

        CanClose = false;
        base.Close();
    }
}
