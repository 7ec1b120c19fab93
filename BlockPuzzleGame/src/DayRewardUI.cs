/*
 * One day cell in the weekly reward row. It sets the icon, a localized day label and a count,
 * toggles its check marks, and dims itself when inactive.
 */
using WelmeTix;

using UnityEngine;
using UnityEngine.UI;


public class DayRewardUI : MonoBehaviour
{
    [SerializeField]
    private Image m_LightBack;
    [SerializeField]
    private Image m_Background;
    [SerializeField]
    private Image m_Reward;

    [SerializeField]
    private GameObject m_CheckOk;
    [SerializeField]
    private GameObject m_CheckNo;

    [SerializeField]
    private Text m_DayNum;
    [SerializeField]
    private Text m_Count;

    public void SetDayParam(Sprite icon, int count, int dayNum)
    {
        m_Reward.sprite = icon;
        // The localized "Day" text is a format string that receives the day number.
        m_DayNum.text = string.Format(Singleton<LocalizationService>.Instance.GetTextByKey("Day"), dayNum);
        // Counts of 1 or less hide the label; larger counts show, for example, "x3".
        if (count <= 1)
        {
            m_Count.gameObject.SetActive(false);

        }
        else
        {
            m_Count.gameObject.SetActive(true);
            m_Count.text = "x" + count;
        }
    }

    public void ActivateCheck()
    {
        // Requires an AnimationFire on m_CheckOk, which then plays "CheckReward" the next time
        // that object is enabled.
        m_CheckOk.GetComponent<AnimationFire>().SetStartValues(true, "CheckReward");
    }
    public void SetCheck(bool isComplite)
    {
        m_CheckOk.SetActive(isComplite);
        m_CheckNo.SetActive(!isComplite);
        // The light back is optional and is hidden once the day is complete.
        if (m_LightBack)
        {
            m_LightBack.gameObject.SetActive(!isComplite);
        }
    }
    public void Activate(bool isActivate)
    {
        // Active cells have full alpha and inactive ones half alpha; both check marks are hidden
        // until SetCheck runs.
        m_Background.color = new Color(m_Background.color.r, m_Background.color.g, m_Background.color.b, isActivate ? 1 : 0.5f);
        m_Reward.color = new Color(m_Reward.color.r, m_Reward.color.g, m_Reward.color.b, isActivate ? 1 : 0.5f);

        m_CheckOk.SetActive(false);
        m_CheckNo.SetActive(false);
    }
}
