using WelmeTix;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Disease prompt whose OK button acts as "healing" and Cancel as "potion". Both clicks still raise
/// the base board events.
/// </summary>
public class MessageBoardDiseaseView : MessageBoardView
{
    [SerializeField]
    private Sprite m_limpIcon;

    [SerializeField]
    private Sprite m_fleaseIcon;

    [SerializeField]
    private Sprite m_overeatIcon;

    public DiseaseType DiseaseType
    {
        set
        {
            // Only Overeating swaps the OK sprite. Any other value leaves the current sprite in
            // place.
            switch(value)
            {
                case DiseaseType.Overeating:
                    m_okButton.image.overrideSprite = m_overeatIcon;
                    break;
            }
        }
    }

    protected override void Awake()
    {
        base.Awake();

        // These run after base.Awake, so captions set later through OkButtonText or
        // CancelButtonText replace them.
        m_okText.text = Singleton<LocalizationService>.Instance.GetTextByKey("healing");
        m_cancelText.text = Singleton<LocalizationService>.Instance.GetTextByKey("potion");
    }

    protected override void Reset()
    {
        base.Reset();

        m_limpIcon = null;
        m_fleaseIcon = null;
        m_overeatIcon = null;
    }

    protected override void OnCancelButtonPressed()
    {
        base.OnCancelButtonPressed();
    }

    protected override void OnOkButtonPressed()
    {
        base.OnOkButtonPressed();
    }
}
