/*
 * Loads a JSON resource of localized strings into a dictionary keyed by lowercase ID and returns
 * the string for the current game language. Awake calls Reload, which parses the asset, clears the
 * dictionary and rebuilds it. IsDataInited becomes true after the first build.
 */
using System.Collections.Generic;
using UnityEngine;
using Boomlagoon.JSON;

public class TextDataManager : Singleton<TextDataManager>
{
    public bool IsDataInited = false;

    JSONObject jsonData;
    Dictionary<string, TextData> database = new Dictionary<string, TextData>();

    void Awake()
    {
        Reload();
    }

    public void Reload()
    {
        string jsonPath = "GameData/textData";

        TextAsset ta = Resources.Load<TextAsset>(jsonPath);

        jsonData = JSONObject.Parse(ta.text);

        database.Clear();

        ConstructItemDatabase();
    }

    public void ConstructItemDatabase()
    {
        foreach(KeyValuePair<string, JSONValue> item in jsonData)
        {
            JSONObject obj = item.Value.Obj;
            // IDs are lowercased, so two IDs that differ only in case collide and Dictionary.Add
            // throws; literal backslash-n pairs in the JSON become real newlines.
            database.Add(obj.GetString("ID").ToLower(), new TextData(
                obj.GetString("ID").ToLower(),
                obj.GetString("kr").Replace("\\n", "\n"),
                obj.GetString("en").Replace("\\n", "\n"),
                obj.GetString("cn").Replace("\\n", "\n")
                ));
        }

        IsDataInited = true;
    }

    public string GetText(string id)
    {
        id = id.ToLower();
        if (database.ContainsKey(id))
        {
            string content = string.Empty;
            // All three Chinese variants read ContentCN; any other language leaves content as the
            // empty string.
            switch (GameData.GetLanguage())
            {
                case SystemLanguage.Korean:
                    content = database[id].ContentKR;
                    break;
                case SystemLanguage.English:
                    content = database[id].ContentEN;
                    break;
                case SystemLanguage.ChineseTraditional:
                case SystemLanguage.Chinese:
                case SystemLanguage.ChineseSimplified:
                    content = database[id].ContentCN;
                    break;
            }

            return content;
        }
        else
        {
            // A missing ID returns the lowercased ID itself, so "Menu_Start" comes back as
            // "menu_start".
            return id;
        }
    }
}
