/*
 * Fills the play panel's toy slots from the profile's selected toys each time it is enabled, and
 * sends the minigames button to the MiniGames scene. Slot index matches the index into
 * SelectedToys, so that list needs at least as many entries as m_playButtons.
 */
using WelmeTix;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class HappinessPlayPanelUI : MonoBehaviour
{
    [SerializeField]
    private Button m_minigamesButton;

    [SerializeField]
    private HappinessToyItemUI[] m_playButtons = new HappinessToyItemUI[0];

    protected void Awake()
    {
    }

    protected void Start()
    {
        m_minigamesButton.onClick.AddListener(OnMinigamesButtonClick);
    }

    protected void OnEnable()
    {
        for (var index = 0; index < m_playButtons.Length; index++)
        {
            var playButton = m_playButtons[index];
            var toyType = SingletonManual<Profile>.Instance.AnimalInfoSettings.SelectedToys[index];
            // An empty selection clears the slot, which then shows its plus icon.
            if (toyType == ToyType.None)
            {
                playButton.ResetToy();
            }
            else
            {
                var toyInfo = SingletonGameObjectManual<BalanceManager>.Instance.ShopBalance.LoadToyShopInfo(toyType);
                // The animal's owned count for this toy is shown beside its icon.
                var toyCount = SingletonManual<MainManager>.Instance.AnimalInfo[toyType];
                playButton.SetToy(toyInfo, toyCount);
            }
        }

        // Lets Unity free assets no longer referenced, such as icons of toys that left the slots.
        Resources.UnloadUnusedAssets();
    }

    protected void OnDestroy()
    {
        m_minigamesButton.onClick.RemoveListener(OnMinigamesButtonClick);
    }

    protected void Reset()
    {
        m_minigamesButton = null;
        m_playButtons = new HappinessToyItemUI[0];
    }

    private void OnMinigamesButtonClick()
    {
        LoadManager.LoadLevelFromLoader(SceneNames.MiniGames, 30f);
    }

}
