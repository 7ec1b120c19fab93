using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Texts of the language kept in AccountSettings, read from the JSON table
/// Resources/Localization/&lt;language&gt;; a language without a table falls back to English, and a key
/// missing from the table is returned as it is.
/// </summary>
public class LocalizationService : WelmeTix.Singleton<LocalizationService>
{
    private const string TablePath = "Localization/";
    private const string DefaultLocalization = "English";

    private Dictionary<string, string> m_texts = new Dictionary<string, string>();

    /// <summary>
    /// A SystemLanguage name, e.g. "English". Setting it switches the table; the value is stored
    /// with the next Profile save.
    /// </summary>
    public string Localization
    {
        get { return Profile.Instance.AccountSettings.Localization; }
        set
        {
            Profile.Instance.AccountSettings.Localization = value;
            LoadTexts();
        }
    }

    protected override void Init()
    {
        base.Init();
        LoadTexts();
    }

    public string GetTextByKey(string key)
    {
        string text;
        return m_texts.TryGetValue(key, out text) ? text : key;
    }

    private void LoadTexts()
    {
        var table = Resources.Load<TextAsset>(TablePath + Localization);
        if (table == null)
        {
            table = Resources.Load<TextAsset>(TablePath + DefaultLocalization);
        }

        m_texts = table != null
            ? JsonConvert.DeserializeObject<Dictionary<string, string>>(table.text)
            : new Dictionary<string, string>();
    }
}
