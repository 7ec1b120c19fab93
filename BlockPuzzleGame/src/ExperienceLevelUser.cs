/*
 * Shows one friend icon, with the avatar and a name cut to five characters plus "..." (for example
 * "abcdefgh" becomes "abcde..."). Button clicks are forwarded through EventButtonPressed. The
 * listener is added in Start and removed in OnDestroy.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ExperienceLevelUser : MonoBehaviour
{
    [SerializeField] private Button m_button;
    [SerializeField] private RawImage m_avatarImage;
    [SerializeField] private Text m_nameText;

    private const int MaxNameChars = 5;

    public event Action EventButtonPressed;

    public void SetData(Texture2D avatar, string usrName)
    {
        if (usrName.Length > MaxNameChars)
        {
            usrName = usrName.Substring(0, MaxNameChars) + "...";
        }

        m_avatarImage.texture = avatar;
        m_nameText.text = usrName;
    }

    #region MonoBehaviour

    protected void Awake()
    {
    }

    protected void Start()
    {
        m_button.onClick.AddListener(OnButtonClicked);
    }

    protected void OnDestroy()
    {
        m_button.onClick.RemoveListener(OnButtonClicked);
    }

    protected void Reset()
    {
        m_button = null;
        m_avatarImage = null;
        m_nameText = null;
    }

    #endregion

    private void OnButtonClicked()
    {
        EventButtonPressed.SafeInvoke();
    }
}
