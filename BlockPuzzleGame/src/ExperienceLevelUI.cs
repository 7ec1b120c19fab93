/*
 * Runs the experience level map window. Awake indexes the groups by level. Start scrolls the level
 * strip to the animal's current level and keeps the background scroll in step with it. ShowWindow
 * activates each group against that level. When the level has just changed, the window hides
 * itself after three seconds, and HideWindow chains on to the reward popup. Each OnEnable, a
 * logged-in Facebook user triggers a chain of steps: the friend list, then their levels in one
 * request, then avatars loaded one at a time, with each friend added to the group for their level.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ExperienceLevelUI : WindowBehavior
{
    [SerializeField] private SoundObject m_sound;
    [SerializeField] private ScrollRect m_backScroll;
    [SerializeField] private ScrollRect m_levelScroll;
    /// <summary>
    /// Start needs one group at level 1 and one at the animal's current level. Levels must not
    /// repeat.
    /// </summary>
    [SerializeField] private ExperienceLevelGroup[] m_levels = new ExperienceLevelGroup[0];

    [Header("Settings Button")]
    [SerializeField] private Button ProfileButton;
    [SerializeField] private Button SettingButton;
    [SerializeField] private GameObject LegalPanel;

    private readonly List<FriendProfile> m_friends = new List<FriendProfile>();
    private readonly Dictionary<int, ExperienceLevelGroup> m_lvlGroups = new Dictionary<int, ExperienceLevelGroup>();
    private readonly AvatarContainer m_avatarContainer = new AvatarContainer();

    /// <summary>
    /// Handle of the in-flight friend-level request, kept so OnDestroy can cancel it. It is cleared
    /// when the callback arrives.
    /// </summary>
    private IEnumerator m_levelRetrieval;
    /// <summary>
    /// Allows only one level query per window. It is reset when the query returns null, so a later
    /// contact list can retry.
    /// </summary>
    private bool m_queriedLevels;
    /// <summary>
    /// Index into m_friends of the avatar currently loading. It is set to -1 before the chain
    /// starts.
    /// </summary>
    private int m_currentFriend;

    private GameObject legalInst;

    #region Properties

    /// <summary>
    /// Выбрали чтобы потом вручную отображать после 100% загрузки приложения.
    /// </summary>
    public override bool IsSharedCanvas
    {
        get { return false; }
    }

    #endregion

    #region MonoBehaviour

    protected void Awake()
    {
        // The avatar cache is loaded here and saved in OnDestroy.
        m_avatarContainer.LoadCache();
        foreach (ExperienceLevelGroup group in m_levels)
        {
            group.EventGroupOpened += OnGroupOpened;
            m_lvlGroups.Add(group.Level, group);
        }

        // A just-changed level turns the window into a level-up presentation, with no music and
        // with the profile and settings buttons disabled.
        if (ExperienceManager.Instance.LevelChangedFlag == false)
        {
            m_sound.PlayMusic(1);
        }
        else
        {
            ProfileButton.enabled = false;
            SettingButton.enabled = false;
        }
    }

    protected void Start()
    {
        // First throws when no group matches, which is why the current-level lookup below is
        // wrapped.
        ExperienceLevelGroup start = m_levels.First(t => t.Level == 1);
        ExperienceLevelGroup end = m_levels.First(t => t.Level == m_levels.Max(j => j.Level));
        ExperienceLevelGroup current = null;
        try
        {
            current = 
                m_levels.First(t => t.Level == ExperienceManager.Instance.AnimalLevel);
        }
        catch (Exception e)
        {
            // Rethrows with the level, scene and tutorial state, keeping the original exception as
            // the inner one.
            var isDone = TutorialManager.CheckStateComplete(TutorialStateType.T_7);
            var message = "Exception on gettings animal level item. Level is '" + ExperienceManager.Instance.AnimalLevel 
                + "'. Current scene is '" + LoadManager.CurrentScene + "'. Is main tutor finished '" + isDone + "'";
            throw new Exception(message, e);
        }

        // Distances are measured along x from the level-1 group. With start at 0, current at 500
        // and end at 2000, the scroll goes to 0.25. Clamp01 keeps the result within 0..1.
        var currentPos = current.transform.GetComponent<RectTransform>().anchoredPosition.x - start.transform.GetComponent<RectTransform>().anchoredPosition.x;
        var maxPos = end.transform.GetComponent<RectTransform>().anchoredPosition.x - start.transform.GetComponent<RectTransform>().anchoredPosition.x;
        float normedPos = Mathf.Clamp01(currentPos / maxPos);
        m_levelScroll.normalizedPosition = new Vector2(normedPos, 0);

        m_levelScroll.onValueChanged.AddListener(OnLevelScrollValueChanged);
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        // Friends are requested again on every enable.
        LoadFriends();
    }

    protected void OnDisable()
    {
        // Turns back on the AR that ShowWindow switched off, guarding against a missing
        // MainManager or AR controller.
        if (MainManager.Instance != null && MainManager.Instance.ARController != null)
        {
            MainManager.Instance.ARController.IsAREnabled = true;
        }
    }

    protected void OnDestroy()
    {
        foreach (ExperienceLevelGroup group in m_levels)
        {
            group.EventGroupOpened -= OnGroupOpened;
        }

        // A map destroyed without HideWindow (scene change, window closed by the controller) leaves no back listener.
        AndroidBackButtonListener.Instance.PopListener(OnEscapeButtonPressed);
        // Saves the cache before DeInit.
        m_avatarContainer.SaveCache();
        m_avatarContainer.DeInit();
        m_sound.StopMusic();
        UnsubscribeFacebook();

        // Cancels a pending level request so its callback does not reach this destroyed window.
        if (m_levelRetrieval != null)
        {
            ExperienceManager.Instance.CancelRetrieval(m_levelRetrieval);
        }
    }

    protected void Reset()
    {
        m_backScroll = null;
        m_levelScroll = null;
    }

    #endregion

    public override void ShowWindow()
    {
        // On a normal opening, this window's AudioListener is switched on and AR and the player
        // are switched off. The level-up path skips all of this.
        if (ExperienceManager.Instance.LevelChangedFlag == false)
        {
            GetComponent<AudioListener>().enabled = true;
            MainManager.Instance.ARController.IsAREnabled = false;
            MainManager.Instance.AnimalManager.SetPlayerActive(false);
        }
        
        base.ShowWindow();

        int animalLevel = ExperienceManager.Instance.AnimalLevel;
        // With level 0, no group is activated and no back-button listener is registered.
        if (animalLevel == 0)
        {
            return;
        }

        foreach (var pair in m_lvlGroups)
        {
            pair.Value.Activate(animalLevel);
        }

        if (ExperienceManager.Instance.LevelChangedFlag)
        {
            // Invoke looks the method up by name, so renaming HideWindow would silently break the
            // auto-hide.
            Invoke("HideWindow", 3f);
        }

        // Popped again in HideWindow and in OnDestroy.
        AndroidBackButtonListener.Instance.AddListener(OnEscapeButtonPressed);
    }

    public override void HideWindow()
    {
        AndroidBackButtonListener.Instance.PopListener(OnEscapeButtonPressed);
        if (ExperienceManager.Instance.LevelChangedFlag)
        {
            WindowController.runtime.ShowNextWindow(WindowName.LeveRewardPopup);
        }

        base.HideWindow();
    }

    #region Private

    private void LoadFriends()
    {
        FacebookController facebook = MainManager.Instance.FacebookController;
        // Without a login, no friends are shown.
        if (!facebook.IsLoggedIn)
        {
            return;
        }

        // Both handlers unsubscribe themselves, so one request produces only one result.
        facebook.EventContactsGot += OnContactsGot;
        facebook.EventGetContactsFailed += OnGetContactsFailed;
        facebook.GetFriendList();
    }

    private void FullFillFriends()
    {
        if (m_queriedLevels)
        {
            return;
        }

        m_queriedLevels = true;

        // The out parameter hands back the handle that OnDestroy cancels.
        ExperienceManager.Instance.RetrieveFacebookUserLevel(
            m_friends.Select(t => t.UserID).ToList(), OnFriendLevelsGot, out m_levelRetrieval);
    }

    private void UnsubscribeFacebook()
    {
        MainManager.Instance.FacebookController.EventGetContactsFailed -= OnGetContactsFailed;
        MainManager.Instance.FacebookController.EventContactsGot -= OnContactsGot;
    }
    
    private void OnContactsGot(List<IUserProfile> friends)
    {
        UnsubscribeFacebook();
        
        m_friends.Clear();
        // Replaces any earlier list. Wrapping each profile adds a Level slot that
        // OnFriendLevelsGot fills in.
        m_friends.AddRange(friends.Select(t => new FriendProfile(t)));
        FullFillFriends();
    }

    private void OnGetContactsFailed()
    {
        UnsubscribeFacebook();
    }

    private void OnFriendLevelsGot(Dictionary<string, int> levels)
    {
        m_levelRetrieval = null;

        // A null result counts as a failure. The flag is reset so that the next contact list
        // queries again.
        if (levels == null)
        {
            m_queriedLevels = false;
            return;
        }

        foreach (var level in levels)
        {
            // Ids in the result that are not in m_friends are skipped.
            FriendProfile profile = m_friends.Find(t => t.UserID == level.Key);
            if (profile == null)
            {
                continue;
            }

            profile.Level = level.Value;
        }

        // Starting at -1 makes the first pre-increment land on index 0.
        m_currentFriend = -1;
        LoadNextFriendImage();
    }

    private void LoadNextFriendImage()
    {
        // Advances past friends whose Level is -1 and stops once the index reaches Count.
        do
        {
            ++m_currentFriend;
            if (m_currentFriend == m_friends.Count)
            {
                return;
            }
        }
        while (m_friends[m_currentFriend].Level == -1);

        string profileUrl = m_friends[m_currentFriend].AvatarUrl;
        // Avatars load one at a time. OnFriendImageLoaded calls back into this method, so the
        // chain walks the whole list.
        m_avatarContainer.LoadImage(profileUrl, OnFriendImageLoaded);
    }

    #endregion
    
    #region Callbacks

    private void OnGroupOpened(ExperienceLevelGroup group)
    {
        foreach (ExperienceLevelGroup eachGroup in m_levels)
        {
            if (eachGroup == group)
            {
                continue;
            }

            eachGroup.CloseGroup();
        }
    }

    private void OnFriendImageLoaded(Texture2D avatar)
    {
        // Loads run one after another, so m_currentFriend still points at the friend whose image
        // was requested.
        FriendProfile profile = m_friends[m_currentFriend];
        // The friend's level must have a group, or the indexer throws.
        m_lvlGroups[profile.Level].AddUser(avatar, profile.Name);
        LoadNextFriendImage();
    }

    private void OnLevelScrollValueChanged(Vector2 position)
    {
        // Mirrors the level scroll onto the background so the two move together.
        m_backScroll.normalizedPosition = m_levelScroll.normalizedPosition;
    }

    #endregion

    #region OpneLegal

    public void OpenLegalPanel()
    {
        // The panel is instantiated on first open and reused while it exists.
        if (!legalInst)
        {
            string platform = "Android";
            legalInst = (GameObject)Instantiate(Resources.Load("Windows/LegalPanel" + platform), LegalPanel.transform);
            legalInst.transform.localPosition = Vector3.zero;
            legalInst.transform.localScale = Vector3.one;
            legalInst.GetComponent<LegalPanelView>().OnLegalClose += CloseLegalPanel;
        }
        legalInst.SetActive(true);
    }

    public void CloseLegalPanel()
    {
        if (legalInst)
        {
            // The panel is destroyed rather than hidden, so the next OpenLegalPanel instantiates a
            // fresh one.
            legalInst.GetComponent<LegalPanelView>().OnLegalClose -= CloseLegalPanel;
            Destroy(legalInst);
        }
    }

    #endregion

    #region CallBack

    private void OnEscapeButtonPressed()
    {
        HideWindow();
    }
    #endregion
}
