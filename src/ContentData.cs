using UnityEngine;

/// <summary>
/// 대사에 출력될 말풍선 내용들에 대한 정보가 담겨있습니다.
/// </summary>
public class ContentData
{
    /// <summary>
    /// One speech bubble: every table row with the same TextID, in order, one string per row.
    /// </summary>
    public string TextID;
    public string CharacterName;
    public string ImagePath;
    public string[] ContentText;
    public int bgmIndex;
}
