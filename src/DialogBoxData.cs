using UnityEngine;

/// <summary>
/// 다이얼로그 박스에 표시될 정보를 담고 있습니다.
/// </summary>
public class DialogBoxData
{
    /// <summary>
    /// Every other member is a get/set property filled from dialog data.
    /// </summary>
    private bool IsImage;

    public int index { get; set; }

    public string character_name { get; set; }
    public string script { get; set; }
    public string imagePath { get; set; }
    public DialogPosition position { get; set; }
}
