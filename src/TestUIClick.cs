/*
 * Click places targetImage over this object's on-screen position by passing through viewport
 * coordinates from the world camera to the UI camera, and it keeps the image's own z.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class TestUIClick : MonoBehaviour
{
    public GameObject DamageUITextPrefab;

    public Transform targetTrans;
    public GameObject targetImage;

    public Camera worldCamera;
    public Camera uiCamra;

    public void Click()
    {
        // 월드 포지션->뷰포트
        Vector2 view = worldCamera.WorldToViewportPoint(transform.position);
        // 뷰포트->UI Position
        Vector3 ui = uiCamra.ViewportToWorldPoint(view);

        targetImage.transform.position = new Vector3(ui.x, ui.y, targetImage.transform.position.z); //UI를 원하는 위치에 배치
    }
}
