/*
 * A Button that can be locked. While locked, a click shows a lobby popup with the text for
 * AlaramTextID, when enabled and a lobby exists, then raises OnClickAtLocking instead of the
 * normal click. SetLock sets the flag and, if UseLockImage is set, shows or hides LockImage.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using DG.Tweening;

[System.Serializable]
public class UI_LockableButton : Button
{
    public ButtonClickedEvent OnClickAtLocking;

    public Image LockImage;

    [Header("락 이미지 표시 사용 시(기본)")]
    public bool UseLockImage = true;

    public string AlaramTextID;

    public bool UseLockAlarmPopup = true;

    bool IsLock = false;


	protected override void Start()
	{
		base.Start();
        // Reapplies the current flag, false unless SetLock ran earlier, so the lock image matches
        // it.
        SetLock(IsLock);
    }
	public void SetLock(bool _lock)
	{
        if (UseLockImage && LockImage != null)
        {
            LockImage.gameObject.SetActive(_lock);
        }

        IsLock = _lock;
	}
    public override void OnPointerClick(PointerEventData eventData)
    {
        if (IsLock)
        {
            if (UseLockAlarmPopup && LobbyUI.Instance != null)
            {
                LobbyUI.Instance.ShowPopup(TextDataManager.Instance.GetText(AlaramTextID), 3f);
            }
            OnClickAtLocking.Invoke();
            return;
        }
        base.OnPointerClick(eventData);
    }
}
