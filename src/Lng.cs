/*
 * Translates display strings lazily. The first GetText or GetCurLang runs CheckInit, which picks a
 * language from the saved choice or the system and has Load replace dict with that language's
 * table. SetLanguage goes straight to Load, so it needs no earlier initialisation.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 多语言。键是中文原文（部分带 "UI." 前缀），表在 Resources/Lang/&lt;语言&gt;.txt，
/// 是 FixAllText 生成的 JSON 字符串字典。语言：cn 中文、en 英文。
/// 表里没有的键原样显示。选择的语言记在 PlayerPrefs 里，没选过时按系统语言：中文系统用 cn，其他用 en。
/// </summary>
public static class Lng
{
    const string prefKey = "Lng";

    static string curLng;
    static Dictionary<string, string> dict = new Dictionary<string, string>();

    public static string GetText(string key)
    {
        CheckInit();
        string val;
        // TryGetValue throws on a null key, so GetText(null) fails instead of returning null.
        if (dict.TryGetValue(key, out val))
            return val;
        return key;
    }

    /// <summary>
    /// 当前使用的语言。TextMultiLang 每帧比较它来发现语言切换
    /// </summary>
    public static string GetCurLang()
    {
        CheckInit();
        return curLng;
    }

    /// <summary>
    /// 切换语言并记住选择；之后 GetText 返回新语言，TextMultiLang 自动重新翻译
    /// </summary>
    public static void SetLanguage(string lng)
    {
        PlayerPrefs.SetString(prefKey, lng);
        Load(lng);
    }

    static void CheckInit()
    {
        // A non-null curLng marks the table as loaded. Load sets it even when the table is
        // missing, so a missing table is not looked up again and every key then shows as itself.
        if (curLng != null)
            return;
        if (PlayerPrefs.HasKey(prefKey))
        {
            Load(PlayerPrefs.GetString(prefKey));
            return;
        }
        switch (GameUtil.GetSystemLanguage())
        {
            case SystemLanguage.Chinese:
            case SystemLanguage.ChineseSimplified:
            case SystemLanguage.ChineseTraditional:
                Load("cn");
                break;
            default:
                Load("en");
                break;
        }
    }

    static void Load(string lng)
    {
        curLng = lng;
        dict = new Dictionary<string, string>();
        var res = Resources.Load<TextAsset>("Lang/" + lng);
        if (res == null)
        {
            Debug.LogWarning("没有语言表: " + lng);
            return;
        }
        dict = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(res.text);
    }
}
