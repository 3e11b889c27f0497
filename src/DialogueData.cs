using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// event id값을 기준으로 구분된 대사에 대한 정보가 담겨있습니다.
/// </summary>
public class DialogueData
{
    /// <summary>
    /// 현재 출력된 대사의 event id값입니다.
    /// </summary>
    public string EventID;

    /// <summary>
    /// 대사 1줄에 대한 정보를 담고 있습니다.
    /// </summary>
    public List<ContentData> ContentData = new List<ContentData>();

    /// <summary>
    /// Rows are grouped by TextID only if they come one after another. The same ID appearing again
    /// later starts a new bubble.
    /// </summary>
    private string prevTextID = string.Empty;
    private ContentData tempData;
    private List<string> tempText;

    public DialogueData()
    {
        this.EventID = string.Empty;
    }

    /// <summary>
    /// 가공한 정보들을 ContentData에 추가해주는 메소드입니다.
    /// </summary>
    public void Commit()
    {
        // Commit does not clear tempData, so calling it twice adds the same bubble twice.
        if (tempData != null)
        {
            tempData.ContentText = tempText.ToArray();
            ContentData.Add(tempData);
        }
    }

    /// <summary>
    /// 가공된 정보들을 tempData에 저장해주는 메소드입니다.
    /// </summary>
    /// <param name="event_id">대사의 event id값입니다.</param>
    /// <param name="text_id">대사의 text id값입니다.</param>
    /// <param name="character_name">대사를 출력하고 있는 캐릭터의 이름입니다.</param>
    /// <param name="image_path">대사 출력 시 출력되는 캐릭터의 일러스트 주소입니다.</param>
    /// <param name="_contentText">대사 1줄에 대한 정보가 담긴 인수입니다.</param>
    public void AddDialogueData(string event_id, string text_id, string character_name, string image_path, string _contentText, int _bgm)
    {
        EventID = event_id;

        if (tempData == null || !prevTextID.Equals(text_id))
        {
            // The first row has nothing earlier to commit.
            if (tempData != null)
            {
                Commit();
            }

            tempData = new ContentData();
            tempData.TextID = text_id;
            tempData.CharacterName = character_name;
            tempData.ImagePath = image_path;
            // Name, image and BGM are taken only from the first row of each bubble.
            tempData.bgmIndex = _bgm;

            tempText = new List<string>();
            tempText.Add(_contentText);

            prevTextID = text_id;
        }
        else
        {
            tempText.Add(_contentText);
        }
    }
}
