/*
 * Loads dialogue rows from a JSON resource when the component wakes and groups them into
 * DialogueData objects by lowercased EVENT_ID. Name and text come from fields suffixed with the
 * current language abbreviation. Rows are grouped only while they are consecutive, so an event id
 * that returns after a different one forms a second group. GetEventData returns the first group
 * with that id.
 */
using System.Collections.Generic;
using Boomlagoon.JSON;
using UnityEngine;

/// <summary>
/// 대사용 텍스트 Data를 불러오고 요청하는 메소드입니다.
/// </summary>
public class DialogueTextDataManager : Singleton<DialogueTextDataManager>
{
    /// <summary>
    /// JSON Data입니다.
    /// </summary>
    private JSONObject jsonData;

    /// <summary>
    /// 가공 전의 Text Data입니다.
    /// </summary>
    private List<DialogueData> database = new List<DialogueData>();

    /// <summary>
    /// Data를 모두 불러왔는지 판단하는 메소드입니다.
    /// </summary>
    public bool IsDataInited = false;

    private void Awake()
    {
        Reload();
    }

    /// <summary>
    /// Data를 불러오는 메소드입니다.
    /// </summary>
    public void Reload()
    {
        string path = "GameData/dialogueData";
        TextAsset text = Resources.Load < TextAsset > (path);
        jsonData = JSONObject.Parse(text.text);
        // The list is cleared so that reloading does not duplicate events.
        database.Clear();
        ConstructItemDatabase();
    }

    /// <summary>
    /// Data를 database에 저장하는 메소드입니다.
    /// </summary>
    public void ConstructItemDatabase()
    {
        var em = jsonData.GetEnumerator();
        DialogueData tempData = new DialogueData();

        var abbr = GameData.GetLanguageAbbreviation();

        while (em.MoveNext())
        {
            var pair = em.Current;
            var json = pair.Value.Obj;

            int bgm = (int)json.GetNumber("BGM_ID");

            // A fresh DialogueData has an empty EventID, so the first row always starts the first
            // group.
            if (tempData.EventID.Equals(string.Empty))
            {
                tempData.AddDialogueData(json.GetString("EVENT_ID").ToLower(), json.GetNumber("TEXT_ID").ToString(), json.GetString("NAME_" + abbr), json.GetString("IMAGE_PATH").ToLower(), json.GetString("TEXT_" + abbr), bgm);
            }
            else if (tempData.EventID == json.GetString("EVENT_ID").ToLower())
            {
                tempData.AddDialogueData(json.GetString("EVENT_ID").ToLower(), json.GetNumber("TEXT_ID").ToString(), json.GetString("NAME_" + abbr), json.GetString("IMAGE_PATH").ToLower(), json.GetString("TEXT_" + abbr), bgm);
            }
            else
            {
                // Commit flushes the pending ContentData into the finished event before it is
                // stored.
                tempData.Commit();

                database.Add(tempData);

                tempData = null;
                tempData = new DialogueData();
                tempData.AddDialogueData(json.GetString("EVENT_ID").ToLower(), json.GetNumber("TEXT_ID").ToString(), json.GetString("NAME_" + abbr), json.GetString("IMAGE_PATH").ToLower(), json.GetString("TEXT_" + abbr), bgm);
            }
        }

        // The last group is stored after the loop. With no rows at all, one empty event with
        // EventID "" is added.
        tempData.Commit();

        database.Add(tempData);
        IsDataInited = true;
    }

    public DialogueData GetEventData(string event_id)
    {
        // Ids are stored lowercased, so the lookup ignores case. An unknown id returns null.
        event_id = event_id.ToLower();
        for (int i = 0; i < database.Count; ++i)
        {
            if (database[i].EventID == event_id)
            {
                return database[i];
            }
        }
        return null;
    }
}
