/*
 * Stores the chosen language in ObscuredPrefs and maps it to a two-letter code.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class GameData : Singleton<GameData>
{
    
    public static readonly string LanguageKey = "LANGUAGE_KEY";

    public static void SetLanguage(SystemLanguage lang)
    {
        ObscuredPrefs.SetInt(LanguageKey, (int) lang);
        ObscuredPrefs.Save();
    }

    public static SystemLanguage GetLanguage()
    {
        // The first read stores the system language without calling Save, and later reads return
        // it until SetLanguage changes it.
        if (!ObscuredPrefs.HasKey(LanguageKey))
        {
            ObscuredPrefs.SetInt(LanguageKey, (int)Application.systemLanguage);
            Debug.Log("신규 언어 세팅 : " + Application.systemLanguage);
        }
        
        return (SystemLanguage) ObscuredPrefs.GetInt(LanguageKey, (int)Application.systemLanguage);
    }
    
    public static string GetLanguageAbbreviation()
    {
        string lang = "EN";

        // Korean gives KR, any Chinese variant gives CN, and every other language, English
        // included, gives EN.
        switch (GetLanguage())
        {
            case SystemLanguage.Korean:
                lang = "KR";
                break;
            case SystemLanguage.English:
                lang = "EN";
                break;
            case SystemLanguage.ChineseTraditional:
            case SystemLanguage.ChineseSimplified:
            case SystemLanguage.Chinese:
                lang = "CN";
                break;
            default:
                lang = "EN";
                break;
        }
        
        

        return lang;
    }
}
