using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 진행 표시기 정보를 담고 있는 스크립트입니다.
/// </summary>
public class DialogueMarker : MonoBehaviour
{
    /// <summary>
    /// 진행 표시기의 이미지 입니다.
    /// </summary>
    public Sprite[] markerSprites;

    /// <summary>
    /// 진행 표시기 컴포넌트 Image입니다.
    /// </summary>
    public Image markerImage;

    /// <summary>
    /// 진행 표시기의 모양을 결정짓는 값입니다.
    /// </summary>
    public DialogueMarkerType type;
    private float deltaTime = 0.0f;

    private void Awake()
    {
        markerImage = GetComponent<Image>();
    }

    void Update()
    {
        // Only the NONE type blinks, toggling every 0.5 s. The other types are always shown.
        if (type == DialogueMarkerType.NONE)
        {
            deltaTime += Time.deltaTime;

            if (deltaTime > 0.5f)  // Time.deltaTime은 Update를 실행한 프레임까지 걸린 시간이다
            {
                markerImage.enabled = !(markerImage.enabled);
                deltaTime = 0.0f;
            }
        }
        else
        {
            markerImage.enabled = true;
        }
    }

    public void ChangeShape(DialogueMarkerType _type)
    {
        // While the marker is inactive, shape changes are dropped, so it keeps its old shape when
        // next shown.
        if (!gameObject.activeSelf)
            return;
        type = _type;
        // The order of markerSprites must match the order of the DialogueMarkerType values.
        markerImage.sprite = markerSprites[(int)type];
    }
}
