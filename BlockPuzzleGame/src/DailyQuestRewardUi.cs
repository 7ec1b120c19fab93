/*
 * Fills one reward slot with an icon and a count, showing the count label only when the count is
 * not 1.
 */
using UnityEngine;
using UnityEngine.UI;


public class DailyQuestRewardUi : MonoBehaviour
{
    [SerializeField]
    private Image m_Icon;
    [SerializeField]
    private GameObject m_CountView;
    [SerializeField]
    private Text m_Count;

    public void SetRewardInfo(Sprite icon, int count)
    {
        m_Icon.sprite = icon;
        m_CountView.SetActive(count!= 1);
        m_Count.text = count.ToString();
    }
}
