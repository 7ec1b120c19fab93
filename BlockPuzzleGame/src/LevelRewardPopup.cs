/*
 * Shows the rewards most recently applied by BalanceManager and the animal's level in a popup. Its
 * items stay hidden until OnStartShowItems starts the box animation and the item animations. The
 * Android back button is bound to closing the popup from Start until OnDestroy. Closing places the
 * dog and starts the level-up behaviour when AR is available.
 */
using UnityEngine;
using UnityEngine.UI;
using WelmeTix;


public class LevelRewardPopup : WindowBehavior
{
    [SerializeField]
    private RewardViewPanel m_RewardPanel;

    [SerializeField]
    private Animator m_Box;

    [SerializeField]
    private Text LevelNum;

    protected void Awake()
    {
        if (m_Box)
        {
            // Clears "Start" so the box stays idle until OnStartShowItems sets it.
            m_Box.SetBool("Start", false);
        }

        // The cast requires the popup to sit on a RectTransform; otherwise it throws
        // InvalidCastException.
        var rt = (RectTransform)transform;
        rt.sizeDelta = Vector2.zero;
        rt.anchoredPosition = Vector2.zero;

        var rew = SingletonGameObjectManual<BalanceManager>.Instance.LastApplyRewards;
        // Items are only filled in and hidden here; their animation starts later, in
        // OnStartShowItems.
        m_RewardPanel.ShowRewardInfo(rew);

        LevelNum.text = Singleton<ExperienceManager>.Instance.AnimalLevel.ToString();
    }

    protected void Start()
    {
        SingletonGameObject<AndroidBackButtonListener>.Instance.AddListener(OnEscapeButtonPressed);
    }

    protected void OnDestroy()
    {
        // Removes the listener added in Start, tying the back-button binding to this popup's
        // lifetime.
        SingletonGameObject<AndroidBackButtonListener>.Instance.PopListener(OnEscapeButtonPressed);

        Resources.UnloadUnusedAssets();
    }

    public override void HideWindow()
    {
        base.HideWindow();

        // The level-up behaviour starts only when an AR controller exists and ForcePlaceDog
        // returns true.
        if (MainManager.Instance.ARController != null &&
            MainManager.Instance.ARController.CameraController.ForcePlaceDog())
        {
            MainManager.Instance.PlayerAnimal.ForceStartNewBehaviour(AnimalBehaviourType.LevelUp);
        }

        // Until tutorial state T_21 is complete, the main UI stops taking raycast input once the
        // popup closes.
        if (!TutorialManager.CheckStateComplete(TutorialStateType.T_21))
        {
            var graphicRaycaster = GameObject.Find("/MainGameUI").GetComponent<GraphicRaycaster>();

            if (graphicRaycaster)
            {
                graphicRaycaster.enabled = false;
            }
        }
    }

    protected void OnStartShowItems()
    {        
        if (m_Box)
        {
            m_Box.SetBool("Start", true);
        }

        m_RewardPanel.EnableRewardInfo();
    }

    private void OnEscapeButtonPressed()
    {
        HideWindow();
    }
}
