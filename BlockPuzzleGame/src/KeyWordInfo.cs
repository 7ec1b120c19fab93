/*
 * Holds a key word type and the user's word for it, raising EventUserWordChanged only when the
 * stored word actually changes. A non-empty word counts as learned.
 */
using System;

public class KeyWordInfo
{
    public KeyWordType WordType { get; set; }

    private string m_userWord = string.Empty;
    public string UserWord
    {
        get { return m_userWord; }
        set
        {
            if (value == m_userWord)
            {
                return;
            }
            m_userWord = value;
            EventUserWordChanged.SafeInvoke(this, value);
        }
    }
    public bool IsLeart
    {
        get { return !string.IsNullOrEmpty(UserWord); }
    }

    public event Action<KeyWordInfo, string> EventUserWordChanged;
}
